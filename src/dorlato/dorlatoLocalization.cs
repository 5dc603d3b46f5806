/*
 * Parses an embedded UTF-8 text resource of "[Section]" blocks, whose lines are key = "text" or
 * key = { "a", "b" }, into a static table of per-section hashtables. It then answers lookups and
 * writes the texts into objects by reflection. LoadTextResources must run first; until then Get
 * returns "" and GetArray returns an empty array. The private readers share a cursor passed by
 * ref: each consumes its token and skips the whitespace after it, so the caller lands on the next
 * meaningful character.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Text;

namespace dorlato
{
	public class dorlatoLocalization
	{
		/// <summary>
		/// Set only after a resource was parsed, so later loads are ignored. If neither the
		/// requested nor the English resource exists, it stays false and the next call tries again.
		/// </summary>
		private static bool gyTextsLoaded = false;
		/// <summary>
		/// Maps a section name to a Hashtable of key to string or string[]; two-part dotted keys go
		/// into a nested Hashtable.
		/// </summary>
		private static Hashtable gxSection = new Hashtable();

		// -----------------------------------------------------------------------------------------------

		private static string ReadResAsString(Stream resStream)
		{
			byte[] aBuffer = new byte[resStream.Length];
			resStream.Read(aBuffer, 0, (int)resStream.Length);
			return Encoding.UTF8.GetString(aBuffer, 0, aBuffer.Length);
		}

		/// <summary>
		/// Keeps only the non-whitespace characters before cUntilChar, so "my key =" yields
		/// "mykey", and consumes the delimiter. At end of text it returns what it gathered.
		/// </summary>
		private static string ReadTextUntil(string text, ref int i, char cUntilChar)
		{
			char c;
			StringBuilder sb = new StringBuilder();
			while (i < text.Length)
			{
				c = text[i];
				if (c == cUntilChar)
				{
					i++;
					break;
				}
				else if (!char.IsWhiteSpace(c))
					sb.Append(c);
				i++;
			}
			while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
			return sb.ToString();
		}

		/// <summary>
		/// Called just after '{'. Reads quoted values until a '}' appears after or between them, so
		/// { "a", "b" } gives ["a", "b"].
		/// </summary>
		private static string[] ReadStringArray(string text, ref int i)
		{
			ArrayList xList = new ArrayList();
			while (i < text.Length && text[i] != '"') i++;
			while (i < text.Length)
			{
				if (text[i] == '"')
				{
					i++;
					xList.Add(ReadStringValue(text, ref i));
				}
				if (i < text.Length && text[i] == '}') { i++; break; }
				i++;
			}
			while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
			return (string[])xList.ToArray("".GetType());
		}

		/// <summary>
		/// Called just after an opening quote. \n becomes "\r\n", \r is dropped, and any other
		/// escaped character is kept literally, so \" gives a quote.
		/// </summary>
		private static string ReadStringValue(string text, ref int i)
		{
			char c, cNextChar;
			StringBuilder sb = new StringBuilder(64);
			while (i < text.Length)
			{
				c = text[i];
				if (c == '"')
				{
					i++;
					break;
				}
				else if (c == '\\')
				{
					i++;
					if (i >= text.Length) break;
					cNextChar = text[i];
					switch (cNextChar)
					{
						case 'r':
							break;
						case 'n':
							sb.Append("\r\n");
							break;
						default:
							sb.Append(cNextChar);
							break;
					}
				}
				else
					sb.Append(c);
				i++;
			}
			while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
			// Eine String-Konkatinierung?
			if (i < text.Length && text[i] == '+')
			{
				while (i < text.Length && text[i] != '"') i++;
				// After a '+', skip past the next opening quote and append that literal
				// recursively: "ab" + "cd" gives "abcd".
				i++;
				if (i < text.Length)
					sb.Append(ReadStringValue(text, ref i));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The namespace of the object's type picks the resource: namespace "visCrypt" with
		/// language "de" tries "visCrypt.localization.de.txt", then "visCrypt.localization.en.txt".
		/// </summary>
		public static void LoadTextResources(object objNamespace, string sLanguage)
		{
			LoadTextResources(objNamespace.GetType().Namespace, sLanguage);
		}

		private static void LoadTextResources(string sNamespace, string sLanguage)
		{
			if (gyTextsLoaded) return;
			Assembly asm = Assembly.GetExecutingAssembly();
			Stream resStream = asm.GetManifestResourceStream(sNamespace + ".localization." + sLanguage + ".txt");
			if (resStream == null) resStream = asm.GetManifestResourceStream(sNamespace + ".localization.en.txt");

			if (resStream != null)
			{
				string sText = ReadResAsString(resStream);
				resStream.Close();
				gxSection.Clear();
				Hashtable xSection = null;
				Hashtable xNextSection = null;
				string sSectionName = "";
				int i = 0;
				// Text before the first section is skipped character by character. Hashtable.Add
				// throws on a repeated section name or on a repeated key within one section.
				while (i < sText.Length)
				{
					char c = sText[i];
					if (c == '[')
					{
						i++;
						sSectionName = ReadTextUntil(sText, ref i, ']');
						xSection = new Hashtable();
						gxSection.Add(sSectionName, xSection);
						// A '[' right after a header means the section is empty; loop again so it
						// is read as a header, not as a key.
						if (i < sText.Length && sText[i] == '[') continue;
					}
					if (xSection != null && i < sText.Length)
					{
						// ReadTextUntil hat schon die White-Spaces überlesen!
						string sKey = ReadTextUntil(sText, ref i, '=');
						if (sKey.Length == 0)
							i++;
						else
						{
							xNextSection = null;
							// Evtl. Subitem scannen?
							if (sKey.IndexOf('.') >= 0)
							{
								string[] aParams = sKey.Split('.');
								// Only exactly two parts nest: "btnOk.Text" stores "Text" in
								// sub-table "btnOk", which is created on first use, and xSection
								// is switched back afterwards. Keys with more dots are stored
								// whole.
								if (aParams.Length == 2)
								{
									xNextSection = xSection;
									if (xSection.ContainsKey(aParams[0]))
										xSection = (Hashtable)xSection[aParams[0]];
									else
									{
										xSection = new Hashtable();
										xNextSection.Add(aParams[0], xSection);
									}
									sKey = aParams[1];
								}
							}
							// A value starting with neither '{' nor '"' is not stored, and parsing
							// resumes at that character as the next key.
							if (i >= sText.Length)
							{
							}
							else if (sText[i] == '{')
							{
								i++;
								xSection.Add(sKey, ReadStringArray(sText, ref i));
							}
							else if (sText[i] == '"')
							{
								i++;
								xSection.Add(sKey, ReadStringValue(sText, ref i));
							}
							if (xNextSection != null)
								xSection = xNextSection;
						}
					}
					else
						i++;
				}
				gyTextsLoaded = true;
			}
		}

		public static string Get(object obj, string key)
		{
			return Get(obj.GetType().Name, key);
		}

		/// <summary>
		/// Two-part dotted keys are read from the sub-table. A missing section, sub-table or key
		/// gives "" rather than null.
		/// </summary>
		public static string Get(string section, string key)
		{
			Hashtable xSection = (Hashtable)gxSection[section];
			if (xSection != null)
			{
				if (key.IndexOf('.') >= 0)
				{
					string[] aParams = key.Split('.');
					if (aParams.Length == 2)
					{
						xSection = (Hashtable)xSection[aParams[0]];
						key = aParams[1];
						if (xSection == null) return "";
					}
				}
				string sText = (string)xSection[key];
				if (sText != null) return sText;
			}
			return "";
		}

		public static string Get(string key)
		{
			return Get("main", key);
		}

		public static string[] GetArray(object obj, string key)
		{
			return GetArray(obj.GetType().Name, key);
		}

		public static string[] GetArray(string section, string key)
		{
			Hashtable xSection = (Hashtable)gxSection[section];
			if (xSection != null)
			{
				object aObj = xSection[key];
				if (aObj != null && aObj is string[]) return (string[])aObj;
			}
			return new string[0];
		}

		public static string[] GetArray(string key)
		{
			return GetArray("main", key);
		}

		/// <summary>
		/// Each sub-table key names a public property, which receives the stored value unconverted;
		/// keys with no such property are ignored.
		/// </summary>
		private static void LocalizeSubObject(object Object, Hashtable xSection)
		{
			Type xType = Object.GetType();
			string sPropName;
			PropertyInfo xProp;
			foreach (object xKey in xSection.Keys)
			{
				sPropName = (string)xKey;
				xProp = xType.GetProperty(sPropName);
				if (xProp != null)
					xProp.SetValue(Object, xSection[sPropName], null);
			}
		}

		/// <summary>
		/// Returns at once if the type name has no section. A key equal to the type name sets the
		/// control's own Text.
		/// </summary>
		public static void LocalizeObject(object Object)
		{
			Hashtable xSection = (Hashtable)gxSection[Object.GetType().Name];
			if (xSection == null) return;
			if (Object is Control && xSection.ContainsKey(Object.GetType().Name))
				((Control)Object).Text = (string)xSection[Object.GetType().Name];
			FieldInfo[] infos = Object.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			object obj;
			string sFieldName;
			string sTypeName;
			object xValue;
			foreach (FieldInfo info in infos)
			{
				obj = info.GetValue(Object);
				sFieldName = info.Name;
				if (xSection.ContainsKey(sFieldName))
				{
					// A null string or string[] field gets a placeholder so the type test below
					// assigns it; other null fields are skipped.
					if (obj == null)
					{
						sTypeName = info.FieldType.Name.ToLower();
						if (sTypeName == "string")
							obj = "";
						else if (sTypeName == "string[]")
							obj = new string[] { };
						else
							continue;
					}
					xValue = xSection[sFieldName];
					// String fields are replaced outright. A nested table is checked before the
					// Text cases, so dotted entries set named properties of the field's object
					// instead of its text.
					if (obj is string || obj is string[])
						info.SetValue(Object, xSection[sFieldName]);
					else if (xValue is Hashtable)
						LocalizeSubObject(obj, (Hashtable)xValue);
					else if (obj is MenuItem)
						((MenuItem)obj).Text = (string)xSection[sFieldName];
					else if (obj is Control)
						((Control)obj).Text = (string)xSection[sFieldName];
					else if (obj is GfxLabel)
						((GfxLabel)obj).Text = (string)xSection[sFieldName];
					else if (obj is GfxButtonTextCaption)
						((GfxButtonTextCaption)obj).Caption = (string)xSection[sFieldName];
					else if (obj is ColumnHeader)
						((ColumnHeader)obj).Text = (string)xSection[sFieldName];
				}
			}
		}
	}
}
