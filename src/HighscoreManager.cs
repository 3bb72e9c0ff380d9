/*
 * Keeps a highest-first table of scores and persists it to "hs.txt" in
 * Application.persistentDataPath, one "player:character:score" line per entry. LoadHighscores
 * reads the file on its first call and then returns the cached table; Clear deletes the file,
 * drops the cache and posts HighscoresCleared, so the next load starts over. File and parse errors
 * are caught and never reach the caller.
 */
using System.Collections.Generic;


using System.IO;
using UnityEngine;

public class HighscoresCleared : IMessage
{

}

public class HighscoreEntry
{
    public int PlayerIndex;
    public int CharacterIndex;
    public int Score;

    /// <summary>
    /// Not written to the file, so entries read back have it false.
    /// </summary>
    public bool WasThisRound;
}

public class HighscoreTable
{
    public List<HighscoreEntry> m_entries = new List<HighscoreEntry>(10);

    public void AddDefault()
    {
        // Ten entries with scores 0 to 90 in steps of 10 and player indices cycling 0 to 3; Add
        // sorts them so 90 comes first.
        for (int i = 0; i < 10; ++i)
        {
            Add(i % 4, i, i * 10);
        }
    }

    /// <summary>
    /// Inserts before the first lower score, so the list stays highest-first and a tie goes after
    /// existing equal scores; returns the new index. With scores 90, 50, 50, a 50 is appended at
    /// index 3 and a 60 goes in at index 1.
    /// </summary>
    public int Add(int playerIndex, int characterIndex, int score, bool wasThisRound = false)
    {
        HighscoreEntry entry = new HighscoreEntry();
        entry.PlayerIndex = playerIndex;
        entry.CharacterIndex = characterIndex;
        entry.Score = score;
        entry.WasThisRound = wasThisRound;
        for (int i = 0; i < m_entries.Count; ++i)
        {
            if (score > m_entries[i].Score)
            {
                m_entries.Insert(i, entry);
                return i;
            }
        }
        m_entries.Add(entry);

        return m_entries.Count - 1;
    }
}

public class HighscoreManager : BaseManager
{
    private HighscoreTable m_highscoreTable;

    public void Clear()
    {
        string filename = Path.Combine(Application.persistentDataPath, "hs.txt");
        if (File.Exists(filename))
        {
            try
            {
                File.Delete(filename);
            }
            catch { }
        }

        m_highscoreTable = null;
        GM.Post(new HighscoresCleared());
    }

    public HighscoreTable LoadHighscores()
    {
        if (m_highscoreTable != null)
        {
            return m_highscoreTable;
        }

        m_highscoreTable = new HighscoreTable();
        string filename = Path.Combine(Application.persistentDataPath, "hs.txt");
        if (File.Exists(filename))
        {
            try
            {
                string[] lines = File.ReadAllLines(filename);
                foreach (var line in lines)
                {
                    string[] split = line.Split(':');
                    // Lines that do not split into exactly three fields are skipped.
                    if (split.Length == 3)
                    {
                        int playerIdx = int.Parse(split[0]);
                        int characterIdx = int.Parse(split[1]);
                        int score = int.Parse(split[2]);
                        m_highscoreTable.Add(playerIdx, characterIdx, score);
                    }
                }
            }
            catch 
            {
                // A failed parse deletes the file; entries read before the failure stay in the
                // table.
                try
                {
                    File.Delete(filename);
                }
                catch { }
            }
        }

        // With fewer than five entries, the ten defaults are added on top of whatever was loaded.
        if (m_highscoreTable.m_entries.Count < 5)
        {
            m_highscoreTable.AddDefault();
        }

        return m_highscoreTable;
    }

    public void SaveHighscores()
    {
        string filename = Path.Combine(Application.persistentDataPath, "hs.txt");
        try
        {
            // At most the top ten entries are written.
            string[] lines = new string[10];
            int i = 0;
            foreach (var line in m_highscoreTable.m_entries)
            {
                lines[i++] = string.Format("{0}:{1}:{2}", line.PlayerIndex, line.CharacterIndex, line.Score);
                if (i >= lines.Length)
                {
                    break;
                }
            }
            File.WriteAllLines(filename, lines);
        }
        catch { }
    }
}
