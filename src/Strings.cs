/*
 * Loads the UI strings and a matching font for one language. InitStrings picks the language by
 * substring match on the culture name, falling back to English. LoadCharset builds a font map
 * covering only the characters that language needs, and LoadStrings fills StringsCache from an XML
 * file. All state is static and is replaced on each call, and Initialized is set only after both
 * steps succeed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public static class Strings
	{
		/// <summary>
		/// Null until the first ParseStrings call; each call swaps in a new dictionary instead of
		/// adding to the old one.
		/// </summary>
		public static Dictionary< string, string> StringsCache;
        public static Font Font;
        public static FontMap FontMap;
        public static string charset;
        public static bool Initialized = false;
        /// <summary>
        /// Set only by the ja branch of LoadCharset and never cleared.
        /// </summary>
        public static bool JA_KO_ZH = false;

        public static void InitStrings(string cultureInfo) 
        {
            // Matching uses Contains, so a culture such as "de-DE" or "fr-CA" selects German or
            // French, and the whole culture string is passed on. Any culture containing none of
            // these six codes, ko and zh ones included, loads English.
            if (cultureInfo.Contains("pl")
                || cultureInfo.Contains("de")
                || cultureInfo.Contains("es")
                || cultureInfo.Contains("fr")
                || cultureInfo.Contains("it")
                || cultureInfo.Contains("ja"))
            {
                LoadCharset(cultureInfo);
                LoadStrings(cultureInfo);
            }
            else 
            {
                LoadCharset("en");
                LoadStrings("en");
            }

            // Stays false if loading throws, for example when a strings file does not exist.
            Initialized = true;
        }

        public static void LoadCharset(string TwoLetterISOLanguageName)
        {
            // An else-if chain, so the first matching code wins; a name matching none leaves
            // charset as any earlier call set it.
            if (TwoLetterISOLanguageName.Contains("en"))
            {
                charset = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if (TwoLetterISOLanguageName.Contains("pl"))
            {
                charset = "ąęśćóżźńł !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if (TwoLetterISOLanguageName.Contains("de"))
            {
                charset = "üÜä !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if (TwoLetterISOLanguageName.Contains("es"))
            {
                charset = "óú¿Áí¡á !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if (TwoLetterISOLanguageName.Contains("fr")) 
            {
                charset = "éÉôà !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if (TwoLetterISOLanguageName.Contains("it"))
            {
                charset = "ùÙàìèÈ !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }
            else if(TwoLetterISOLanguageName.Contains("ja"))
            {
                JA_KO_ZH = true;
                // The Japanese set lists Japanese characters ahead of the same printable ASCII
                // range the other languages share.
                charset = "キャンディーをキャッチしようスピードを上げてさらに高いスコアを狙おう！ここを押せばやり直せるよここからやり直そう。転がしてスイッチにのせよう。スイッチでスパイクをスライドさせよう。アイスに注意！このボタンに乗ると、浮かびます。ビームに当たらないようにしよう。重力リバース！左を押すと、右に転がるよ。タイムボーナス横を押して音楽をオフにしてゲームのBGMを聴きますか？アイスボーナス最終スコア回収パンダを動かすには本体を傾ける合計ロック解除本体を傾けるバルーンでジャンプしよう！合計 !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";
            }

            if (TwoLetterISOLanguageName.Contains("ja"))
            {
                // Japanese uses the system font and every other language uses the bundled TTF,
                // both at size 50; the font map holds only the characters in charset.
                Font = new Font(FontAlias.System, 50, FontStyle.Regular);
                FontMap = new FontMap(Font, charset, 512);
            }
            else
            {
                Font = new Font("/Application/data/Fonts/Dion.ttf", 50, FontStyle.Regular);
                FontMap = new FontMap(Font, charset, 512);
            }
        }

        public static void LoadStrings(string TwoLetterISOLanguageName)
        {
            // Unlike LoadCharset, these are separate ifs: a name containing two codes parses both
            // files, and since ParseStrings replaces StringsCache, the later file in this order
            // wins.
            if (TwoLetterISOLanguageName.Contains("en"))
            {
                ParseStrings("Strings_en-EN.xml");
            }
            if (TwoLetterISOLanguageName.Contains("pl"))
            {
                ParseStrings("Strings_pl-PL.xml");
            }
            if (TwoLetterISOLanguageName.Contains("de"))
            {
                ParseStrings("Strings_de-DE.xml");
            }
            if (TwoLetterISOLanguageName.Contains("es"))
            {
                ParseStrings("Strings_es-ES.xml");
            }
            if (TwoLetterISOLanguageName.Contains("fr"))
            {
                ParseStrings("Strings_fr-FR.xml");
            }
            if (TwoLetterISOLanguageName.Contains("it"))
            {
                ParseStrings("Strings_it-IT.xml");
            }
            if (TwoLetterISOLanguageName.Contains("ja"))
            {
                ParseStrings("Strings_ja-JP.xml");
            }
            if (TwoLetterISOLanguageName.Contains("ko"))
            {
                ParseStrings("Strings_ko-KR.xml");
            }
            if (TwoLetterISOLanguageName.Contains("zh"))
            {
                ParseStrings("Strings_zh-CN.xml");
            }
        }

        private static void ParseStrings(string fileName)
        {
            using (FileStream fileStream = new FileStream(@"/Application/data/Strings/" + fileName, FileMode.Open, FileAccess.Read))
            using (StreamReader streamReader = new StreamReader(fileStream))
            {
                string text = streamReader.ReadToEnd();
                streamReader.Close();
                fileStream.Close();
                XDocument doc = XDocument.Parse(text);
                // Each data element under the root becomes one entry, keyed by its name attribute
                // and holding its value child's text; the query only runs when the foreach below
                // enumerates it.
                IEnumerable<KeyValuePair<string, string>> q = from strings in doc.Root.Elements("data")
                                                   select new KeyValuePair<string, string>(
                                                       strings.Attribute("name").Value,
                                                       strings.Element("value").Value);
                StringsCache = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> i in q)
                {
                    // Add throws on a repeated name, and a data element without the attribute or
                    // the value child throws when .Value is read; either way StringsCache is left
                    // partly filled.
                    StringsCache.Add(i.Key, i.Value);
                }
            }
        }
	}
}
