using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FendaLin.Tests
{
    public class RuleTests
    {
        /// A gem, pickup or shot whose centre is inside the box is touching it; one beyond its radius is not.
        [Fact]
        public void CircleMeetsRectangle()
        {
            var box = new Rectangle(0, 0, 40, 80);
            Assert.True(new Circle(new Vector2(20, 40), 10).Intersects(box));
            Assert.True(new Circle(new Vector2(45, 40), 10).Intersects(box));
            Assert.False(new Circle(new Vector2(55, 40), 10).Intersects(box));
        }

        /// Score-table slots, unlock totals, walker speed, the strike's reach, a paused player, barrier
        /// colours, boss hits, fireballs and the enemy count, and a paused animation, through the
        /// game's own classes in a running game.
        [Fact]
        public void GameRules()
        {
            GameRun.Play(run => Script(run), fullVersion: true);

            IEnumerable<int> Script(GameRun run)
            {
                yield return 1;
                // level 3 turbo files its scores in slots 25 to 29, best first
                run.Set("levelJustPlayed", 3); run.Set("turboMode", true);
                run.Game.newHighScore(500, 4, "AAA"); run.Game.newHighScore(300, 3, "BBB"); run.Game.newHighScore(400, 5, "CCC");
                Assert.Equal(new[] { 500, 400, 300, 0, 0 }, PlatformerGame.savedScores[25..30]);
                Assert.Equal(new[] { "AAA", "CCC", "BBB" }, PlatformerGame.savedNames[25..28]);
                Assert.Equal(new[] { 4, 5, 3 }, PlatformerGame.savedDiffs[25..28]);
                Assert.Equal(0, PlatformerGame.savedScores[20]);
                Assert.Equal(0, PlatformerGame.savedScores[30]);
                // unlock totals: normal sums records 0-7, turbo 8-15
                for (int i = 0; i < 16; i++) PlatformerGame.savedBestDiffs[i] = i + 1;
                run.Call("UpdateTotalDiff");
                Assert.Equal(36, run.Get<int>("totalDiffs_Normal"));
                Assert.Equal(100, run.Get<int>("totalDiffs_Turbo"));

                // walkers speed up with difficulty: 328 + 9 per level
                run.Call("LoadNextLevel", 5, false, true, PlayerIndex.One);
                run.Set("introstate", 10f);
                var level = run.Level;
                level.ZeroIntroTime();
                yield return 10;
                foreach (int difficulty in new[] { 1, 4 })
                {
                    GameRun.SetOf(level, "difficulty", difficulty);
                    var walker = new Enemy(level, new Vector2(30 * 64 + 32, 15 * 47 + 4), "MonsterA", 0, 1, 1);
                    GameRun.SetOf(walker, "waitTime", 0f);
                    walker.ApplyPhysics(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.001)), 0);
                    Assert.Equal(328f + 9f * difficulty, Math.Abs(walker.Velocity.X), 1);
                }
                GameRun.SetOf(level, "difficulty", 1);
                // a strike reaches as far running left as running right
                var melee = (MeleeObject)GameRun.Of(level, "meleeObject");
                var widths = new List<int>();
                foreach (float speed in new[] { 600f, -600f })
                {
                    level.Player.Velocity = new Vector2(speed, 0);
                    melee.Update(new GameTime());
                    widths.Add(melee.KillZone.Width);
                }
                Assert.Equal(widths[0], widths[1]);
                // a paused level holds the player, in mid-air too
                level.Player.Position -= new Vector2(0, 200);
                level.Player.Velocity = new Vector2(300, -300);
                var at = level.Player.Position;
                level.PauseGame();
                level.Player.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
                Assert.Equal(at, level.Player.Position);
                level.ResumeGame();
                // barriers of threshold 5 draw red and 10 green
                yield return 5;
                foreach (Barrier barrier in (List<Barrier>)GameRun.Of(level, "barriers"))
                    Assert.Equal(barrier.Threshold == 5 ? Color.Red : barrier.Threshold == 10 ? Color.Green : Color.Blue, barrier.BarrierColor);

                // each boss hit that lands counts once; a hit during invincibility does not
                run.Call("LoadNextLevel", 9, false, true, PlayerIndex.One);
                level = run.Level;
                GameRun.CallOf(level, "OnPlayerKilled", true);
                GameRun.CallOf(level, "OnPlayerKilled", true);
                Assert.Equal(1, (int)GameRun.Of(level, "hitsFromBoss"));
                GameRun.CallOf(level, "OnPlayerKilled", false);
                Assert.Equal(1, (int)GameRun.Of(level, "hitsFromBoss"));
                // a fireball was never counted among the enemies, so burning out leaves the count
                var enemies = (List<Enemy>)GameRun.Of(level, "enemies");
                enemies.Add(new Enemy(level, level.Player.Position - new Vector2(0, 600), "MonsterA", 4, Vector2.Zero, 0.1f));
                GameRun.CallOf(level, "UpdateEnemies", new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.2)));
                Assert.Empty(enemies);
                Assert.Equal(0, (int)GameRun.Of(level, "monster_count"));

                // the scaled Draw holds its frame while paused
                var sheet = run.Game.Content.Load<Texture2D>("Sprites/Player/Doc_run_green");
                var player = new AnimationPlayer();
                player.PlayAnimation(new Animation(sheet, 0.1f, true, 96, 96, 6, 3));
                var batch = new SpriteBatch(run.Game.GraphicsDevice);
                var second = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));
                batch.Begin();
                player.Draw(second, batch, Vector2.Zero, SpriteEffects.None, Color.White, 1.5f, true);
                Assert.Equal(0, player.FrameIndex);
                player.Draw(second, batch, Vector2.Zero, SpriteEffects.None, Color.White, 1.5f, false);
                Assert.Equal(2, player.FrameIndex);
                batch.End();
            }
        }
    }
}
