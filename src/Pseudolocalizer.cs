using UnityEngine;
using System.Collections.Generic;

public static class Pseudolocalizer
{
    public static string PseudolocalizeString(string original)
    {
        //store the new string
        string output;
        //store list of char to support inserting
        List<char> chars = new List<char>(original.ToCharArray());
        // After an insertion the loop steps onto the inserted mark, which is not a letter, so each
        // letter gets at most one mark.
        for(int i=0; i<chars.Count; ++i)
        {
            //pseudoloc letters with diacritics or ligatures
            if(char.IsLetter(chars[i]))
            {
                // Half the time a letter with an entry is swapped for a ligature, otherwise it
                // gets a combining mark.
                if(ligatures.ContainsKey(chars[i]) && Random.Range(0,2)>0)
                {
                    char[] option = ligatures[chars[i]];
                    chars[i] = option[Random.Range(0, option.Length)];
                }
                else
                {
                    chars.Insert(i + 1, diacritics[Random.Range(0, diacritics.Length)]);
                }
            }
        }
        //fold back to string and normalize
        output = new string(chars.ToArray()).Normalize();

        //inject punctuation before and after all start/end characters in each word
        for(int p=0; p<punctuation.Length; ++p)
        {
            // Wraps the whole string, e.g. "Hi" with both marks becomes "¿¡Hi¡¿".
            output = string.Format("{0}{1}{0}", punctuation[p], output);
        }

        //put reading markers on
        output = string.Format("[[{0}]]", output);

        // Output is always longer than the input, which helps expose layouts that cannot fit
        // translated text.
        return output;
    }

    //COLLATION

    //available diacritic
    static readonly char[] diacritics = new char[]
    {
        '\u0300',//Combining Grave Accent
        '\u0301',//Combining Acute Accent
        '\u0302',//Combining Circumflex Accent
        '\u0303',//Combining Tilde
        '\u0308',//Combining Diaeresis
        '\u0327'//Combining Cedilla
    };

    //available special chars per letter
    static readonly Dictionary<char,char[]> ligatures = new Dictionary<char, char[]>()
    {
        { 'O', new char[]{ 'Œ' } },
        { 'o', new char[]{ 'œ' } },
        { 'A', new char[]{ 'Æ' } },
        { 'a', new char[]{ 'æ' } },
        { 'S', new char[]{ 'ẞ' } },
        { 's', new char[]{ 'ß' } },
        { 'E', new char[]{ 'Œ', 'Æ' } },
        { 'e', new char[]{ 'œ', 'æ' } }
    };

    static readonly char[] punctuation = new char[]
    {
        '\u00A1',//Inverted Exclamation Mark
        '\u00BF'//Inverted Question Mark
    };
}
