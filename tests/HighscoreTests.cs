using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HighscoreTests
{
    [Fact]
    public void LoadSkipsOddLinesDeletesABadFileAndFillsShortTablesWithDefaults()
    {
        Game.Load();
        Game.Frames(1);
        var manager = GM.Get<HighscoreManager>();
        string file = Path.Combine(Application.persistentDataPath, "hs.txt");

        File.WriteAllLines(file, new[] { "1:2:500", "1:2", "0:0:400", "0:1:300", "2:3:200", "3:0:100", "1:1:50" });
        Assert.Equal(new[] { 500, 400, 300, 200, 100, 50 }, manager.LoadHighscores().m_entries.Select(e => e.Score));

        // A line that does not parse deletes the file; the rows read before it stay, and the short
        // table gets the defaults.
        manager.Clear();
        File.WriteAllLines(file, new[] { "1:2:500", "0:x:400", "0:1:300" });
        HighscoreTable table = manager.LoadHighscores();
        Assert.False(File.Exists(file));
        Assert.Equal(new[] { 500, 90, 80 }, table.m_entries.Take(3).Select(e => e.Score));
        Assert.Equal(11, table.m_entries.Count);
    }
}
