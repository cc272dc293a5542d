using System;
using System.Collections.Generic;
using System.Text;

// Kruti Dev 010 is a legacy Hindi font: it draws Devanagari glyphs at the code points of ASCII and
// Windows-1252 characters, in visual order. Unicode Devanagari is first put in that order (the
// short-i sign before its consonant cluster, the reph after its syllable), then replaced with the
// font's glyphs, longest sequence first.
public class UnicodeToKrutidev
{
    // Unicode, Kruti Dev. A sequence ending in the virama is a half form, used only before a
    // consonant other than र (before र comes the r-sign below, "्र").
    private static readonly string[] pairs =
    {
        "क्ष्", "{", "क्ष", "{k", "त्र्", "«", "त्र", "=", "त्त्", "Ù", "त्त", "Ùk", "ज्ञ", "K", "श्र", "J",
        "द्ध", ")", "द्व", "}", "द्य", "|", "द्द", "í", "द्र", "æ", "ह्म", "ã", "ह्य", "á", "ह्न", "à",
        "ट्ट", "ê", "ट्ठ", "ë", "ड्ड", "ì", "ड्ढ", "ï", "क्र", "Ø", "फ्र", "Ý", "ट्र", "Vª", "ड्र", "Mª",
        "ढ्र", "<ª", "छ्र", "Nª", "ट्य", "Vî", "ठ्य", "Bî", "ड्य", "Mî", "ढ्य", "<î", "छ्य", "Nî",
        "कृ", "—", "दृ", "–", "हृ", "â", "रु", "#", "रू", ":", "्र", "z", "ज\u093C्", "T+", "फ\u093C्", "¶+",
        "क्", "D", "क", "d", "ख्", "[", "ख", "[k", "ग्", "X", "ग", "x", "घ्", "?", "घ", "?k", "ङ", "³",
        "च्", "P", "च", "p", "छ", "N", "ज्", "T", "ज", "t", "झ्", "÷", "झ", ">", "ञ", "¥",
        "ट", "V", "ठ", "B", "ड", "M", "ढ", "<", "ण्", ".", "ण", ".k", "त्", "R", "त", "r", "थ्", "F", "थ", "Fk",
        "द", "n", "ध्", "/", "ध", "/k", "न्", "U", "न", "u", "प्", "I", "प", "i", "फ्", "¶", "फ", "Q",
        "ब्", "C", "ब", "c", "भ्", "H", "भ", "Hk", "म्", "E", "म", "e", "य्", "¸", "य", ";", "र", "j",
        "ल्", "Y", "ल", "y", "ळ", "G", "व्", "O", "व", "o", "श्", "'", "श", "'k", "ष्", "\"", "ष", "\"k",
        "स्", "L", "स", "l", "ह", "g",
        "अ", "v", "आ", "vk", "इ", "b", "ई", "bZ", "उ", "m", "ऊ", "Å", "ऋ", "_", "ए", ",", "ऐ", ",s",
        "ओ", "vks", "औ", "vkS", "ऑ", "vkW", "ा", "k", "ि", "f", "ी", "h", "ु", "q", "ू", "w", "ृ", "`",
        "े", "s", "ै", "S", "ो", "ks", "ौ", "kS", "ॉ", "kW", "ॅ", "W", "ं", "a", "ँ", "¡", "ः", "%",
        "्", "~", "\u093C", "+", "।", "A", "॥", "AA",
        "०", "å", "१", "ƒ", "२", "„", "३", "…", "४", "†", "५", "‡", "६", "ˆ", "७", "‰", "८", "Š", "९", "‹",
        "?", "\\", ",", "]", ".", "-", "-", "&", "(", "¼", ")", "½", "{", "¿", "}", "À", "=", "¾",
        "‘", "^", "’", "*", "“", "Þ", "”", "ß",
    };

    private static Dictionary<string, string> map;

    public static string UnicodeToKrutiDev(string unicodeText)
    {
        if (string.IsNullOrEmpty(unicodeText))
            return unicodeText;
        if (map == null)
        {
            map = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                map[pairs[i]] = pairs[i + 1];
        }

        // क़ ख़ ग़ ज़ ड़ ढ़ फ़ य़ as consonant and nukta.
        var text = new StringBuilder();
        foreach (char c in unicodeText)
        {
            if (c >= '\u0958' && c <= '\u095F')
                text.Append("कखगजडढफय"[c - '\u0958']).Append('\u093C');
            else
                text.Append(c);
        }

        // The reph (र् starting a cluster) goes after the cluster and its vowel signs, as 'Z'.
        for (int i = 0; i + 2 < text.Length; i++)
        {
            if (text[i] != 'र' || text[i + 1] != '्' || !IsConsonant(text, i + 2) || (i > 0 && text[i - 1] == '्'))
                continue;
            int end = i + 3;
            while (end < text.Length && (text[end] == '\u093C' || (text[end] == '्' && IsConsonant(text, end + 1))))
                end += text[end] == '्' ? 2 : 1;
            while (end < text.Length && text[end] >= 'ा' && text[end] <= 'ौ')
                end++;
            text.Insert(end, 'Z').Remove(i, 2);
            i = end - 2;
        }

        // The short-i sign goes before its consonant cluster, half consonants included.
        for (int k = 1; k < text.Length; k++)
        {
            if (text[k] != 'ि')
                continue;
            int start = text[k - 1] == '\u093C' ? k - 2 : k - 1;
            while (start > 1 && text[start - 1] == '्' && (IsConsonant(text, start - 2) || text[start - 2] == '\u093C'))
                start -= text[start - 2] == '\u093C' ? 3 : 2;
            if (IsConsonant(text, start))
                text.Remove(k, 1).Insert(start, 'ि');
        }

        var result = new StringBuilder();
        for (int i = 0; i < text.Length;)
        {
            int n = Math.Min(4, text.Length - i);
            string glyphs = null;
            for (; n > 0; n--)
            {
                if (map.TryGetValue(text.ToString(i, n), out glyphs)
                    && (n == 1 || text[i + n - 1] != '्' || (IsConsonant(text, i + n) && text[i + n] != 'र')))
                    break;
            }
            result.Append(n > 0 ? glyphs : text[i].ToString());
            i += Math.Max(n, 1);
        }
        return result.ToString();
    }

    private static bool IsConsonant(StringBuilder text, int i)
    {
        return i >= 0 && i < text.Length && text[i] >= 'क' && text[i] <= 'ह';
    }
}
