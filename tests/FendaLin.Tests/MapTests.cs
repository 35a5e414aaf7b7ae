using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace FendaLin.Tests
{
    public class MapTests
    {
        /// Every map file loads through Level as LoadNextLevel builds it and plays two seconds.
        [Fact]
        public void EveryMapLoadsAndPlays()
        {
            GameRun.Play(run => PlayAll(run), fullVersion: true);
        }

        static IEnumerable<int> PlayAll(GameRun run)
        {
            var played = new List<string>();
            foreach (var f in run.ToMainMenu()) yield return f;
            for (int map = 1; map <= 9; map++)
                foreach (bool turbo in new[] { false, true })
                {
                    run.Set("turboMode", turbo);
                    run.Set("levelToLoad", map);
                    run.Call("LoadNextLevel", map, turbo, true, PlayerIndex.One);
                    run.Set("introstate", 10f);
                    run.Level.ZeroIntroTime();
                    yield return 120;
                    Assert.Equal(map == 9, run.Level.BossLevel);
                    Assert.True(run.Level.Difficulty >= 1);
                    played.Add(map + (turbo ? "t" : ""));
                }
            Assert.Equal(18, played.Count);
            Assert.Equal(18, Directory.GetFiles("Content/Levels", "*.txt").Length);
        }
    }
}
