/*
 * visCrypt's native cipher library (".\visCrypt.dll" in FileCryptor, dllmapped to libvisCrypt.so).
 * Encrypt and Decrypt work in place on iBlockCount blocks of 32 bytes with Twofish-256 (libgcrypt)
 * under the 32-byte key; every 16-byte cipher block stands alone, so Decrypt inverts Encrypt for
 * any whole number of blocks. GetFileHandle opens the file named in UTF-16 (backslashes read as
 * slashes) for SetFileTime, and returns -1 when it cannot be opened.
 */
#include <stdint.h>
#include <fcntl.h>
#include <unistd.h>
#include <gcrypt.h>

#define VC_BLOCK 32
#define VC_KEY 32

static int Crypt(uint8_t *abData, int iBlockCount, const uint8_t *abKey, int yEncrypt)
{
	gcry_cipher_hd_t hd;
	gcry_error_t err;
	size_t len;

	if (abData == NULL || abKey == NULL || iBlockCount <= 0)
		return 0;
	if (!gcry_check_version(NULL))
		return 0;
	len = (size_t)iBlockCount * VC_BLOCK;
	if (gcry_cipher_open(&hd, GCRY_CIPHER_TWOFISH, GCRY_CIPHER_MODE_ECB, 0))
		return 0;
	err = gcry_cipher_setkey(hd, abKey, VC_KEY);
	if (!err)
		err = yEncrypt ? gcry_cipher_encrypt(hd, abData, len, NULL, 0)
		               : gcry_cipher_decrypt(hd, abData, len, NULL, 0);
	gcry_cipher_close(hd);
	return err ? 0 : 1;
}

int Encrypt(uint8_t *abData, int iBlockCount, const uint8_t *abKey)
{
	return Crypt(abData, iBlockCount, abKey, 1);
}

int Decrypt(uint8_t *abData, int iBlockCount, const uint8_t *abKey)
{
	return Crypt(abData, iBlockCount, abKey, 0);
}

intptr_t GetFileHandle(const uint16_t *sFile)
{
	char path[4096];
	size_t n = 0;
	int fd;

	for (; sFile && *sFile && n + 4 < sizeof path; sFile++) {
		uint16_t c = *sFile == '\\' ? '/' : *sFile;
		if (c < 0x80) {
			path[n++] = (char)c;
		} else if (c < 0x800) {
			path[n++] = (char)(0xC0 | (c >> 6));
			path[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			path[n++] = (char)(0xE0 | (c >> 12));
			path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			path[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	path[n] = 0;
	fd = open(path, O_RDONLY);
	return fd < 0 ? (intptr_t)-1 : (intptr_t)fd;
}

void FreeFileHandle(intptr_t hFile)
{
	if (hFile >= 0)
		close((int)hFile);
}
