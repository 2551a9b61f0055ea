using System.Collections.Generic;

/// <summary>
/// Makes up new names in the style of a list of names. It learns which letter follows each
/// sequence of letters (the order, 2 by default) and walks those links from the start of a name to
/// its end. Blank lines and '\r' in the list are ignored.
/// </summary>
public class ProceduralNameGenerator
{
    private const char start = '^';
    private const char end = '$';

    private int order;
    private Dictionary<string, List<char>> links = new Dictionary<string, List<char>>();
    private HashSet<string> known = new HashSet<string>();
    private System.Random rnd = new System.Random();

    public ProceduralNameGenerator(string[] names) : this(names, 2)
    {
    }

    public ProceduralNameGenerator(string[] names, int order)
    {
        this.order = order;

        foreach (string line in names)
        {
            string name = line.Replace("\r", string.Empty).Trim().ToLower();
            if (name == string.Empty)
            {
                continue;
            }

            known.Add(name);

            // Each name is padded with start marks in front and an end mark behind.
            string padded = new string(start, order) + name + end;
            for (int i = 0; i + order < padded.Length; i++)
            {
                string key = padded.Substring(i, order);
                if (!links.ContainsKey(key))
                {
                    links.Add(key, new List<char>());
                }
                links[key].Add(padded[i + order]);
            }
        }
    }

    /// <summary>
    /// A capitalized word between minLength and maxLength letters long, preferably one that is not
    /// in the list. Gives up after many tries and returns an empty string, as it also does when it
    /// learned no names.
    /// </summary>
    public string GenerateRandomWord(int minLength, int maxLength)
    {
        string fallback = string.Empty;
        for (int attempt = 0; attempt < 1000 && links.Count > 0; attempt++)
        {
            string word = string.Empty;
            string key = new string(start, order);

            while (word.Length <= maxLength)
            {
                List<char> next = links[key];
                char c = next[rnd.Next(next.Count)];
                if (c == end)
                {
                    break;
                }
                word += c;
                key = key.Substring(1) + c;
            }

            if (word.Length >= minLength && word.Length <= maxLength)
            {
                fallback = char.ToUpper(word[0]) + word.Substring(1);
                if (!known.Contains(word))
                {
                    return fallback;
                }
            }
        }
        return fallback;
    }
}
