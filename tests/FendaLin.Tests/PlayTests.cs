using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FendaLin.Tests
{
    public class PlayTests
    {
        /// Holds a key until the game shows what it does, then lets it go for two frames; fails if
        /// it never shows.
        static IEnumerable<int> Hold(GameRun run, Keys key, Func<bool> done, string what)
        {
            run.Key(key, true);
            foreach (var f in run.Until(done, what)) yield return f;
            run.Key(key, false);
            yield return 2;
        }

        /// Trial normal play on map 2: move, jump, shoot, shield, nuke; gems add time and raise the
        /// difficulty; enemies spawn and die for score.
        [Fact]
        public void PlayANormalMap()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                var level = run.Level;
                Assert.Equal(2, (int)GameRun.Of(level, "mapIndex"));
                Assert.False(level.TurboMode);
                Assert.Equal(1, level.Difficulty);
                yield return 20;
                float x = level.Player.Position.X;
                foreach (var f in Hold(run, Keys.Right, () => level.Player.Position.X > x + 50, "Right moves the player")) yield return f;
                x = level.Player.Position.X;
                foreach (var f in Hold(run, Keys.A, () => level.Player.Position.X < x - 50, "A moves the player left")) yield return f;
                foreach (var f in run.Until(() => level.Player.IsOnGround, "on the ground")) yield return f;
                float y = level.Player.Position.Y;
                foreach (var f in Hold(run, Keys.Space, () => level.Player.Position.Y < y - 40, "Space jumps")) yield return f;
                // only a shot sets the time since the last one back
                var sinceShot = level.SinceLastShot;
                foreach (var f in Hold(run, Keys.X, () => level.SinceLastShot < sinceShot, "X fires")) yield return f;
                // a stunned player takes no input: an enemy may have walked into this one
                foreach (var f in run.Until(() => level.TimeStunned <= TimeSpan.Zero, "the stun wears off")) yield return f;
                foreach (var f in run.Tap(Keys.C)) yield return f;
                Assert.True(level.Player.IsBlasting, "C raises the shield");
                // gems: each adds time; five raise the difficulty
                while (level.GemsCollected < 5)
                {
                    var time = level.TimeRemaining;
                    int collected = level.GemsCollected;
                    // one gem at a time: gems dropped on the same spot are taken together
                    var gem = level.Gems.OrderBy(g => level.Gems.Count(o => o.Position == g.Position)).First();
                    level.Player.Position = gem.Position;
                    yield return 2;
                    Assert.True(level.GemsCollected > collected, "touching a gem collects it");
                    Assert.True(level.TimeRemaining > time, "a gem adds time");
                }
                yield return 2;
                Assert.Equal(5, level.GemsCollected);
                Assert.Equal(2, level.Difficulty);
                Assert.Equal(5, level.Gems.Count);
                // an enemy that has finished warping in and stands inside the nuke's 1000-unit reach
                var enemies = (List<Enemy>)GameRun.Of(level, "enemies");
                foreach (var f in run.Until(() => enemies.Any(e => e.IsAlive && !e.IsNew && Vector2.Distance(e.Position, level.Player.Position) < 900), "enemies spawn", 900)) yield return f;
                int score = level.Score;
                GameRun.SetOf(level, "has_kaboom", true);
                run.Key(Keys.Z, true);
                yield return 2;
                run.Key(Keys.Z, false);
                // the blast lasts half a second of game time: it is read as soon as Z is up
                foreach (var f in run.Until(() => level.BoomTime > TimeSpan.Zero, "Z sets off the nuke", 10)) yield return f;
                Assert.False(level.HasKaboom);
                Assert.True(level.Score > score, "enemies die for score");
            }
        }

        /// Turbo: the trial's map 2 in turbo mode, whose clock runs faster and which wins at 100 gems, not 75.
        [Fact]
        public void PlayATurboMapToItsTarget()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.Tap(Keys.Down)) yield return f;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                var level = run.Level;
                Assert.True(level.TurboMode);
                float x = level.Player.Position.X;
                foreach (var f in Hold(run, Keys.Left, () => level.Player.Position.X < x - 50, "Left moves the player")) yield return f;
                GameRun.SetOf(level, "gemsCollected", 75);
                yield return 10;
                Assert.False(run.Get<bool>("wonTheGame"));
                GameRun.SetOf(level, "gemsCollected", 100);
                foreach (var f in run.Until(() => run.Get<bool>("wonTheGame"), "100 gems win in turbo")) yield return f;
                Assert.True(PlatformerGame.savedBestTimes[9] > 0, "the best time is recorded for map 2 turbo");
                Assert.True(PlatformerGame.savedBestDiffs[9] >= 1);
                foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
            }
        }

        /// Pause with Start, resume with Start, and quit a paused level with Q to the menu.
        [Fact]
        public void PauseResumeAndQuit()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                var level = run.Level;
                foreach (var f in run.Press(GameRun.Start)) yield return f;
                Assert.True(level.IsPaused);
                var time = level.TimeRemaining;
                yield return 30;
                Assert.Equal(time, level.TimeRemaining);
                foreach (var f in run.Press(GameRun.Start)) yield return f;
                Assert.False(level.IsPaused);
                yield return 10;
                Assert.True(level.TimeRemaining < time);
                foreach (var f in run.Press(GameRun.Start)) yield return f;
                foreach (var f in run.Tap(Keys.Q)) yield return f;
                Assert.True(run.Get<bool>("killedLevel"));
                foreach (var f in run.Until(() => run.IntroState == 4 && run.Menu == 0, "back to the menu")) yield return f;
            }
        }

        /// A map whose time runs out below the target is lost and returns to the menu; 75 gems win a
        /// normal map and record its best time and difficulty.
        [Fact]
        public void LevelEndsInLossOrWin()
        {
            GameRun.Play(run => Script(run));

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                run.Level.SetTimeRemaining(0.1);
                foreach (var f in run.Until(() => run.Get<bool>("lostTheGame") || run.IntroState == 4, "time out loses")) yield return f;
                foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
                Assert.False(run.Get<bool>("wonTheGame"));
                Assert.Equal(0, PlatformerGame.savedBestTimes[1]);
                yield return 30;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                GameRun.SetOf(run.Level, "gemsCollected", 74);
                yield return 10;
                Assert.False(run.Get<bool>("wonTheGame"));
                GameRun.SetOf(run.Level, "gemsCollected", 75);
                foreach (var f in run.Until(() => run.Get<bool>("wonTheGame"), "75 gems win")) yield return f;
                Assert.True(PlatformerGame.savedBestTimes[1] > 0);
                Assert.True(PlatformerGame.savedBestDiffs[1] >= 1);
                foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
            }
        }

        /// Full version: a score at least the map's third place asks for initials; Up, Z and Enter
        /// file the name in the map's score table.
        [Fact]
        public void HighScoreInitials()
        {
            if (Directory.Exists(GameRun.SaveFolder)) Directory.Delete(GameRun.SaveFolder, true);
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                foreach (var f in run.StartSelectedLevel()) yield return f;
                Assert.Equal(1, (int)GameRun.Of(run.Level, "mapIndex"));
                PlatformerGame.savedScores[0] = 900; PlatformerGame.savedScores[1] = 500; PlatformerGame.savedScores[2] = 0;
                run.Level.SetTimeRemaining(0.1);
                foreach (var f in run.Until(() => run.Get<bool>("lostTheGame"), "time out")) yield return f;
                yield return 30;
                // Up moves the cursor off A; Z sets the letter the cursor shows
                foreach (var f in Hold(run, Keys.Up, () => run.Get<int>("letterSpot") != 0, "Up moves the letter")) yield return f;
                char letter = run.Get<char[]>("alphabet")[run.Get<int>("letterSpot")];
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                Assert.Equal(letter, run.Get<char[]>("initials")[0]);
                foreach (var f in run.Tap(Keys.Enter)) yield return f;
                foreach (var f in run.Until(() => run.IntroState == 4, "back to the menu")) yield return f;
                Assert.Equal(900, PlatformerGame.savedScores[0]);
                Assert.Equal(500, PlatformerGame.savedScores[1]);
                Assert.Equal(letter + "--", PlatformerGame.savedNames[2]);
                Assert.Equal(0, PlatformerGame.savedScores[10]);
            }
        }

        /// Full version: the save is read at start and written back with one more game played; a
        /// new record is saved at once.
        [Fact]
        public void SavesAreReadAndWritten()
        {
            string folder = Path.Combine(GameRun.SaveFolder, "FendaLin");
            if (Directory.Exists(GameRun.SaveFolder)) Directory.Delete(GameRun.SaveFolder, true);
            Directory.CreateDirectory(folder);
            var data = new PlatformerGame.SaveGameData
            {
                score = new int[80], difficulty = new int[80], playerName = Enumerable.Repeat("---", 80).ToArray(),
                bestTimes = new int[16], bestDiffs = new int[16], gamesPlayed = 5, bestBossLevelNormal = 3
            };
            data.bestDiffs[0] = 12; data.playerName[0] = "ABC"; data.score[0] = 4000;
            using (var file = File.Create(Path.Combine(folder, "savegame_july08.txt")))
                new XmlSerializer(typeof(PlatformerGame.SaveGameData)).Serialize(file, data);
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                foreach (var f in run.ToMainMenu()) yield return f;
                Assert.False(run.Get<bool>("noSaveMode"));
                Assert.Equal(5, run.Get<int>("oldGamesPlayed"));
                Assert.Equal("ABC", PlatformerGame.savedNames[0]);
                Assert.Equal(3, run.Get<int>("bestBossLvlNormal"));
                Assert.Equal(6, Read(folder).gamesPlayed);
                // map 2 is unlocked by the loaded total of 12
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                yield return 45;
                foreach (var f in run.Tap(Keys.Right)) yield return f;
                Assert.Equal(2, run.Get<int>("levelToLoad"));
                foreach (var f in run.Tap(Keys.Z)) yield return f;
                foreach (var f in run.Until(() => run.Get<bool>("levelIsLoaded"), "map 2 starts")) yield return f;
                GameRun.SetOf(run.Level, "gemsCollected", 75);
                foreach (var f in run.Until(() => run.Get<bool>("wonTheGame"), "a win")) yield return f;
                yield return 2;
                Assert.True(Read(folder).bestTimes[1] > 0, "the new best time is saved");
            }
        }

        static PlatformerGame.SaveGameData Read(string folder)
        {
            using (var file = File.OpenRead(Path.Combine(folder, "savegame_july08.txt")))
                return (PlatformerGame.SaveGameData)new XmlSerializer(typeof(PlatformerGame.SaveGameData)).Deserialize(file);
        }
    }
}
