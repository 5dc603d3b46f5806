/*
 * Turns a series of clicks on a grid into a password string. Each click is mapped to a square cell
 * of CellSize pixels, and its column and row, each shifted by a per-click offset into the
 * alphabet, select two characters that are appended to Password. In define mode the click's
 * position inside its cell is stored as a pixel offset. Later clicks subtract that offset before
 * mapping, so they reach the same cell when they land within about half a cell of the defined
 * point. Setting Mode or CellSize calls Reset; in define mode Reset draws new random offsets and
 * clears the defined password, while in the other modes it keeps both, so VerifyOK can compare
 * against what was defined.
 */
using System;
using System.Security.Cryptography;

namespace dorlato
{
    public class vkBase
    {
        public enum tVKMode
        {
            vkmDefine,
            vkmVerify,
            vkmLogin
        }

        public enum tPWDMode
        {
            pmViskey,
            pmPIN,
            pmAlpha
        }

        private const int vkMIN_CELLSIZE = 5;
        private const int vkMAX_CELLSIZE = 100;
        public const int vkDEF_CELLSIZE = 40;
        private const int vkMIN_PWDLEN = 1;
        private const int vkMAX_PWDLEN = 8;
        private const int vkMAX_OFFSETLEN = 32;
        private const int vkMAX_ALPHAPWDLEN = 32;

        public struct TvkPoint
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Only nCellSize, xOffset and xAlphaOffset are used in this class. Both offset arrays must
        /// hold at least vkMAX_OFFSETLEN entries.
        /// </summary>
        public struct tVisKeyInfo
        {
            public Int32 nVersion;
            public Int32 nIdentifier;
            public Int32 clCol1;
            public Int32 clCol2;
            public Int32 clCol3;
            public Int32 nUniqueDBIdentifier;
            public Int32 nImageX;
            public Int32 nImageY;
            public Int32 nImageWidth;
            public Int32 nImageHeight;
            public Int32 nRectangleX;
            public Int32 nRectangleY;
            public Int32 nRectangleWidth;
            public Int32 nRectangleHeight;
            public Int32[] axFutureUInt32;
            public TvkPoint[] xOffset;
            public TvkPoint[] xAlphaOffset;
            public Int16 nCellSize;
            public Int16 nSelectedItem;
            public Int16 nNextUniqueID;
            public Int16 nLoginMode;
            public Int16[] axFutureUInt16;
            public Byte yFullScreen;
            public Byte yFastLogin;
            public Byte yClickHint;
            public Byte yClickSound;
            public Byte yAdminDB;
            public Byte yDoubleScale;
            public Byte[] axFutureUInt8;
            public Byte[] abPassword;
            public Byte[] abCryptPassword;
        }

        public int MaxOffsetLen { get { return vkMAX_OFFSETLEN; } }
        public int MaxPwdLen { get { return vkMAX_PWDLEN; } }
        public int MaxAlphaPwdLen { get { return vkMAX_ALPHAPWDLEN; } }

        /// <summary>
        /// One entry per click position, indexed by nLength in Click. Only indices 1 to
        /// vkMAX_PWDLEN are ever read or written there.
        /// </summary>
        private TvkPoint[] Offset = new TvkPoint[vkMAX_OFFSETLEN];
        private TvkPoint[] AlphaOffset = new TvkPoint[vkMAX_OFFSETLEN];

        private tPWDMode gxPWDMode;
        private int gnCellSize;
        private tVKMode gxMode;
        private string gsDefinePassword;
        private string gsPassword;
        private string gsAlphabet;
        private int gnClickCount;

        public int CellSize { get { return gnCellSize; } set { SetCellSize(value); } }
        public tVKMode Mode { get { return gxMode; } set { SetMode(value); } }
        public tPWDMode PWDMode { get { return gxPWDMode; } set { gxPWDMode = value; } }
        public string Password { get { return gsPassword; } set { gsPassword = value; } }
        public bool VerifyOK { get { return GetVerifyOK(); } }
        public int ClickCount { get { return gnClickCount; } }

        public vkBase()
        {
            Init();
        }

        public void Init()
        {
            gnCellSize = vkDEF_CELLSIZE;
            gsAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
            gxMode = tVKMode.vkmDefine;
            gxPWDMode = tPWDMode.pmViskey;
            Reset();
        }

        public void AssignVisKeyInfo(tVisKeyInfo xVKInfo, tVKMode xNewMode)
        {
            // Both setters call Reset, so the offsets in memory are in their final state only
            // after these two lines. A cell size outside 5 to 100 is ignored, and the previous
            // size stays in effect.
            Mode = xNewMode;
            CellSize = xVKInfo.nCellSize;

            // In define and verify mode the offsets already in memory are kept, from the random
            // draw or from the define clicks. Only login mode loads the stored ones.
            if ((Mode == tVKMode.vkmDefine) || (Mode == tVKMode.vkmVerify)) return;

            for (int i = 0; i < vkMAX_OFFSETLEN; ++i)
            {
                Offset[i].X = xVKInfo.xOffset[i].X;
                Offset[i].Y = xVKInfo.xOffset[i].Y;

                AlphaOffset[i].X = xVKInfo.xAlphaOffset[i].X;
                AlphaOffset[i].Y = xVKInfo.xAlphaOffset[i].Y;
            }
        }

        /// <summary>
        /// The struct is passed by value, but its arrays are references, so the copied offsets
        /// reach the caller's arrays. The caller must allocate those arrays first.
        /// </summary>
        public void GetOffsets(tVisKeyInfo xVKInfo)
        {
            for (int i = 0; i < vkMAX_OFFSETLEN; ++i)
            {
                xVKInfo.xOffset[i].X = Offset[i].X;
                xVKInfo.xOffset[i].Y = Offset[i].Y;
                xVKInfo.xAlphaOffset[i].X = AlphaOffset[i].X;
                xVKInfo.xAlphaOffset[i].Y = AlphaOffset[i].Y;
            }
        }

        private char CharAt(string sInput, int nPos)
        {
            return sInput[nPos];
        }

        public void Click(int x, int y)
        {
            char cX, cY;
            int nCellX, nCellY;
            int nLength;

            // Each earlier click added two characters, so this gives the 1-based position of the
            // current click. Clicks after the eighth are only counted and change nothing else.
            nLength = (Password.Length / 2) + 1;

            if (nLength <= vkMAX_PWDLEN)
            {
                if (Mode == tVKMode.vkmDefine)
                {
                    nCellX = x / CellSize;
                    nCellY = y / CellSize;

                    cX = CharAt(gsAlphabet, ((nCellX + AlphaOffset[nLength].X) % gsAlphabet.Length));
                    cY = CharAt(gsAlphabet, ((nCellY + AlphaOffset[nLength].Y) % gsAlphabet.Length));

                    // Stores where the click fell relative to the cell centre. Example with
                    // CellSize 40: a define click at (130,85) lies in cell (3,2) and stores the
                    // offset (-10,-15). A verify click at (125,95) gives (125+10)/40 = 3 and
                    // (95+15)/40 = 2, which is the same cell and so the same two characters.
                    Offset[nLength].X = (x % CellSize) - (CellSize / 2);
                    Offset[nLength].Y = (y % CellSize) - (CellSize / 2);
                }
                else
                {
                    nCellX = (x - Offset[nLength].X) / CellSize;
                    nCellY = (y - Offset[nLength].Y) / CellSize;

                    // With the 62-character alphabet, cell 3 with an alpha offset of 60 gives
                    // (3+60) % 62 = 1, which selects 'B'. Wrapping keeps every cell index inside
                    // the alphabet.
                    cX = CharAt(gsAlphabet, ((nCellX + AlphaOffset[nLength].X) % gsAlphabet.Length));
                    cY = CharAt(gsAlphabet, ((nCellY + AlphaOffset[nLength].Y) % gsAlphabet.Length));
                }

                gsPassword = gsPassword + cX + cY;

                if (Mode == tVKMode.vkmDefine)
                {
                    gsDefinePassword = gsPassword;
                }
            }

            gnClickCount++;
        }

        /// <summary>
        /// Returns a value from 0 to nMax-1, built from four random bytes taken modulo nMax.
        /// Returns 0 when nMax is zero or negative.
        /// </summary>
        private static int NextRandom(RandomNumberGenerator rng, int nMax)
        {
            if (nMax <= 0) return 0;

            byte[] abRandom = new byte[4];
            rng.GetBytes(abRandom);
            return (int)(BitConverter.ToUInt32(abRandom, 0) % (uint)nMax);
        }

        private void InitOffsets()
        {
            int i;
            RNGCryptoServiceProvider rnd = new RNGCryptoServiceProvider();

            for (i = 0; i < vkMAX_OFFSETLEN; ++i)
            {
                // The bound is half the cell size rounded up: 40 gives 20, so values from 0 to 19;
                // 5 gives 3. In define mode, Click overwrites these values for every position that
                // is clicked.
                Offset[i].X = NextRandom(rnd, gnCellSize - (gnCellSize / 2));
                Offset[i].Y = NextRandom(rnd, gnCellSize - (gnCellSize / 2));

                AlphaOffset[i].X = NextRandom(rnd, gsAlphabet.Length);
                AlphaOffset[i].Y = NextRandom(rnd, gsAlphabet.Length);
            }
            rnd.Dispose();
        }

        public void Reset()
        {
            if (Mode == tVKMode.vkmDefine)
            {
                InitOffsets();
                gsDefinePassword = "";
            }

            // Runs in every mode, so each mode change or size change also starts a new click
            // series.
            gnClickCount = 0;
            gsPassword = "";
        }

        private void SetCellSize(Int32 Value)
        {
            // A value out of range is dropped silently, and Reset is not called in that case.
            if ((Value >= vkMIN_CELLSIZE) && (Value <= vkMAX_CELLSIZE))
            {
                gnCellSize = Value;
                Reset();
            }
        }

        private void SetMode(tVKMode Value)
        {
            gxMode = Value;
            Reset();
        }

        private bool GetVerifyOK()
        {
            // Just after a Reset in define mode, both strings are empty, so this is true until the
            // first click.
            return gsPassword == gsDefinePassword;
        }
    }
}
