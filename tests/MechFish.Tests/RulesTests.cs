using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MechFish.Tests
{
    /// <summary>
    /// Rules are checked on objects built inside a running game, or through short mission runs.
    /// </summary>
    public class RulesTests
    {
        // A level string builds its elements: a checkpoint for each 'c', 200 apart for each space,
        // the end after the last one; each mission names the missions it unlocks; the water keeps
        // the sky's tint unless the mission sets its own.
        [Fact]
        public void LevelStringBuildsElements()
        {
            GameRun.OnTitle(game =>
            {
                // Mission 1 has 15 checkpoints, the first at X 0, kept in ascending order; other
                // tests read them by index, such as checkpoints[3].
                Level level = new Level(game, 1, "");
                Assert.Equal(15, level.checkpoints.Count);
                Assert.Equal(0, level.checkpoints[0]);
                Assert.Equal(level.checkpoints.OrderBy(c => c), level.checkpoints);
                Assert.True(GameRun.Field<int>(level, "endlevelX") > level.checkpoints.Last());
                Assert.Equal(2, level.el.Count(e => e.gameObj.name == "spr_crate" && e.pos.X < level.checkpoints[1] && e.pos.Y == 400));
                Assert.Equal(new List<int> { 2 }, level.levelToUnlock);
                Assert.Equal(new List<int> { 8, 9, 10 }, new Level(game, 7, "").levelToUnlock);
                // Compared as Vector3 so the alpha of the stored colour is ignored.
                Assert.Equal(Color.SkyBlue.ToVector3(), GameRun.Field<Color>(level, "waterBGColor").ToVector3());
            });
        }

        // GameObj.collided hits where a point of the other object (a corner or the middle of a side) is
        // on an opaque pixel inside the box, and misses when the boxes overlap but no point is inside,
        // or the boxes are apart.
        [Fact]
        public void CollidedHitsOpaquePixelsInsideTheBox()
        {
            GameRun.OnTitle(game =>
            {
                GameObj crate = new GameObj(game, "spr_crate");
                Vector2 at = new Vector2(100, 100);
                // With position (130, 80) and size (40, 100) the points tested are the corners and
                // the side middles (150, 80), (170, 130), (150, 180) and (130, 130).
                Assert.True(crate.collided(at, new Vector2(120, 120), new Vector2(10, 10)));
                Assert.False(crate.collided(at, new Vector2(200, 200), new Vector2(10, 10)));
                Assert.True(crate.collided(at, new Vector2(130, 80), new Vector2(40, 100)));
                List<Vector2> outside = new List<Vector2> { new Vector2(0, 0) };
                List<Vector2> inside = new List<Vector2> { new Vector2(0, 0), new Vector2(30, 30) };
                // The list gives the points to test as offsets from the other object's position:
                // (0, 0) lands at (90, 90), above and left of the box, while (30, 30) lands at
                // (120, 120), inside it.
                Assert.False(crate.collided(at, new Vector2(90, 90), new Vector2(40, 40), outside));
                Assert.True(crate.collided(at, new Vector2(90, 90), new Vector2(40, 40), inside));
            });
        }

        // A missile destroys a skimmer mine ahead and scores 100; in mission 8 the missiles are off.
        [Fact]
        public void MissileDestroysAMineAndScores()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            GameElement mine = null;
            int score = 0;
            // The score is read after the mine is placed and must rise by exactly 100, so nothing
            // else may score before the hit.
            run.Mission(1)
               .Do(() => mine = MissionTests.Put(game, "ani_skimmermine", MissionTests.Fish(game).pos + new Vector2(MissionTests.GlobalX(game) + 400, 15)))
               .Do(() => score = game.playerInfo.score)
               .Hold(Keys.E, 5)
               .Until("mine hit", () => mine.destroying)
               .Do(() => Assert.Equal(score + 100, game.playerInfo.score))
               .Run();

            // Missions 5 and up run inside FullGame; in trial mode the level list has only 5
            // entries.
            GameRun.FullGame(() =>
            {
                GameRun off = new GameRun();
                off.Mission(8)
                   .Hold(Keys.E, 30)
                   .Do(() => Assert.DoesNotContain(GameRun.Field<GameElement[]>(off.game.level, "missiles"), m => m.Active))
                   .Run();
            });
        }

        // A hit costs a life and the fish starts again at the last checkpoint passed; not in the tutorial.
        [Fact]
        public void HitCostsALifeExceptInTheTutorial()
        {
            // Mission 1 must drop from 3 lives to 2 and the tutorial keep 3; the respawn is 100
            // before the checkpoint, so a checkpoint at 2400 gives globalX 2300.
            foreach (int mission in new[] { 1, 0 })
            {
                GameRun run = new GameRun();
                Game1 game = run.game;
                int checkpoint = 0, respawnX = 0;
                // The mine is put at checkpoint + 540, 40 ahead of the fish, which sits at globalX
                // checkpoint + 500; respawnX is sampled every frame until isHit clears, so it
                // holds the first position after the respawn.
                run.Mission(mission)
                   .Do(() => checkpoint = game.level.checkpoints[3])
                   .Do(() => GameRun.SetField(game.level, "globalX", checkpoint + 500))
                   .Do(() => MissionTests.Put(game, "ani_mine", MissionTests.Fish(game).pos + new Vector2(checkpoint + 540, 0)))
                   .Until("hit", () => game.playerInfo.isHit)
                   .Until("respawned", () => { respawnX = MissionTests.GlobalX(game); return !game.playerInfo.isHit; })
                   .Do(() => Assert.Equal(mission == 0 ? 3 : 2, game.playerInfo.lives))
                   .Do(() => Assert.Equal(checkpoint - 100, respawnX))
                   .Run();
            }
        }

        // An exploding mine sets off the mines beside it, each scoring 50.
        [Fact]
        public void ExplosionSetsOffNearbyMines()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            GameElement first = null, second = null, far = null;
            int score = 0;
            run.Mission(1)
               .Do(() =>
               {
                   // The second mine is 64 to the side and the far one 200 below; destroy() called
                   // directly scores nothing, so the only 50 comes from the second mine, and the
                   // 30 frames let any further chain run before far is checked.
                   Vector2 ahead = new Vector2(MissionTests.GlobalX(game) + 700, 450);
                   first = MissionTests.Put(game, "ani_mine", ahead);
                   second = MissionTests.Put(game, "ani_mine", ahead + new Vector2(64, 0));
                   far = MissionTests.Put(game, "ani_mine", ahead + new Vector2(0, 200));
                   score = game.playerInfo.score;
                   first.destroy();
               })
               .Until("chain reaction", () => second.destroying)
               .Wait(30)
               .Do(() => Assert.False(far.destroying))
               .Do(() => Assert.Equal(score + 50, game.playerInfo.score))
               .Run();
        }

        // A death fish ahead is announced, then fires back; a chaser mine the fish has passed chases it,
        // and is updated once a frame.
        [Fact]
        public void DeathFishFiresAndChaserChases()
        {
            GameRun run = new GameRun();
            Game1 game = run.game;
            GameElement fish = null;
            // 2000 short of the death fish only sets deathfishahead; 1000 short makes it fire.
            run.Mission(0)
               .Do(() => fish = game.level.el.First(e => e.GetType().Name == "DeathFish"))
               .Do(() => GameRun.SetField(game.level, "globalX", (int)fish.pos.X - 2000))
               .Until("death fish ahead", () => GameRun.Field<bool>(game.level, "deathfishahead"))
               .Do(() => GameRun.SetField(game.level, "globalX", (int)fish.pos.X - 1000))
               .Until("death fish fires", () => GameRun.Field<GameElement[]>(game.level, "dmissiles").Any(m => m.Active))
               .Run();

            GameRun.FullGame(() =>
            {
                GameRun chase = new GameRun();
                GameElement chaser = null;
                float y = 0;
                int skipped = 0;
                // animFramesSkipped counts up once a frame and wraps at animFrameSkip + 1, so
                // animFrameSkip 3 gives 0, 1, 2, 3, 0; the check relies on each Do step running
                // one frame after the one before it.
                chase.Mission(5)
                   .Do(() => chaser = chase.game.level.el.First(e => e.GetType().Name == "ChaserBomb"))
                   .Do(() => skipped = chaser.animFramesSkipped)
                   .Do(() => Assert.Equal((skipped + 1) % (chaser.gameObj.animFrameSkip + 1), chaser.animFramesSkipped))
                   .Do(() => y = chaser.pos.Y)
                   .Do(() => GameRun.SetField(chase.game.level, "globalX", (int)chaser.pos.X + 300))
                   .Until("chasing", () => GameRun.Field<bool>(chaser, "chasing"))
                   .Wait(10)
                   .Do(() => Assert.True(chaser.pos.Y < y))
                   .Run();
            });
        }

        // EndLevel keeps the console's top three per mission and does not enter the same name and
        // score twice; the game's best score goes up only.
        [Fact]
        public void EndLevelRanksTheTopThree()
        {
            // Three slots per mission put mission 2's top three at 2 × 3 = 6 to 8; 400 goes
            // between 500 and 300 and pushes 100 out.
            GameRun.OnTitle(game =>
            {
                GameInfo info = game.gameInfo;
                int[] scores = { 500, 300, 100 };
                for (int i = 0; i < 3; i++)
                {
                    info.allBestLevelScore[6 + i] = scores[i];
                    info.allBestLevelScoreName[6 + i] = "P" + i;
                }
                game.playerInfo.name = "(guest)";
                game.playerInfo.scoreThisLevel = 400;
                new EndLevel(game, 2, "").Initialize();
                Assert.Equal(new[] { 500, 400, 300 }, info.allBestLevelScore.Skip(6).Take(3));
                Assert.Equal(new[] { "P0", "(guest)", "P1" }, info.allBestLevelScoreName.Skip(6).Take(3));
                Assert.Equal(400, info.gameBestLevelScore[20]);

                // Entering the same name and score again must leave the list as it was.
                new EndLevel(game, 2, "").Initialize();
                Assert.Equal(new[] { 500, 400, 300 }, info.allBestLevelScore.Skip(6).Take(3));

                // 200 is below the third place, so neither the list nor the best of 400 changes.
                game.playerInfo.scoreThisLevel = 200;
                new EndLevel(game, 2, "").Initialize();
                Assert.Equal(new[] { 500, 400, 300 }, info.allBestLevelScore.Skip(6).Take(3));
                Assert.Equal(400, info.gameBestLevelScore[20]);
            });
        }
    }
}
