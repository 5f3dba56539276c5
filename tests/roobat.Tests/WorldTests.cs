/*
 * Feeds map text to the page's world through SetBuild and Build, then watches Game.Out and show
 * for the figures that rise. It checks the Ready event, rejected maps, hole queues, delayed links
 * between figures and how Stop cuts them. It also checks the Min and Max of a figure chain and the
 * static helpers getIn and IntParse. Tests that need the game loop call Game.Start; the pure
 * calculations build a Map directly.
 */
using System.Diagnostics;
using System.Threading;
using RoobatTestArbres;
using Silverlight;
using Xunit;

namespace roobat.Tests
{
    public class WorldTests
    {
        /// <summary>
        /// The first line becomes Map.ID (7), and the next two lines must be present. After '#'
        /// come figure lines of the form id;a;b;kind, where a drives balance and b drives volume,
        /// and kind 0 plays OutGood while kind 1 plays OutBad. After the second '#' come links of
        /// the form from;to;delay in ms, so here figure 1 follows figure 0 after 500 ms.
        /// </summary>
        private const string TwoFigures = "7\n6\n4\n#\n0;0;0;0\n1;1;0;1\n#\n0;1;500\n";

        /// <summary>
        /// Gives the text to SetBuild before calling Build.
        /// </summary>
        private static Map Build(MainPage page, string text)
        {
            Map world = Game.WorldOf(page);
            world.SetBuild(text);
            world.Build();
            return world;
        }

        [Theory]
        [InlineData(TwoFigures)]
        [InlineData("7\n6\n4\n#\n0;0;0;0\n\n1;1;0;1\n#\n0;1;500\n")]
        public void MapFromTextIsReadyAndStartsAtFigureZero(string text)
        {
            MainPage page = Game.Start();
            bool? ready = null;
            Map world = Game.WorldOf(page);
            // Subscribing before Build lets a Ready raised during Build still be caught.
            world.Ready += delegate(bool r) { ready = r; };
            Build(page, text);
            Game.WaitFor(() => ready != null, 5000);
            Assert.True(ready);
            // Figure zero rises by itself at balance -0.5 and volume 0.4; figure 1 waits for it,
            // so no OutBad is played yet.
            Game.WaitFor(() => Game.Out.ToString().Contains("play OutGood1 volume 0.4 balance -0.5\n"), 5000);
            Assert.Equal(7, Map.ID);
            Assert.DoesNotContain("play OutBad", Game.Out.ToString());
        }

        [Theory]
        [InlineData("1\n\n4\n#\n0;0;0;0\n#\n")]
        [InlineData("1\n6\n4\n#\n1;0;0;0\n#\n")]
        public void MapWithoutSizeOrFigureZeroIsNotReady(string text)
        {
            MainPage page = Game.Start();
            Build(page, text);
            Game.WaitFor(() => Host.Command("show").Contains("WarningText \"A problem happen when creating the world please reload the page\"\n"), 5000);
            Assert.DoesNotContain("play Out", Game.Out.ToString());
        }

        [Fact]
        public void HoleShowsTheHeadOfItsQueueAndNextShowsTheFollowing()
        {
            MainPage page = Game.Start();
            Map world = Game.WorldOf(page);
            // Hole(1, 2) gives balance -0.5 + 0.2 * 1 = -0.3 and volume 0.4 + 0.2 * 2 = 0.8.
            Hole hole = new Hole(1, 2);
            Game.OnUi(delegate
            {
                hole.Add(new Personnage(world, 1, 2, Personnage.TypeGood));
                hole.Add(new Personnage(world, 1, 2, Personnage.TypeBad));
            });
            // Equal, not Contains: only the head of the queue plays, so the Bad added second stays
            // silent until Next.
            Assert.Equal("play OutGood1 volume 0.8 balance -0.3\n", Game.Out.ToString());

            Game.OnUi(hole.Next);
            Assert.Contains("play OutBad1 volume 0.8 balance -0.3\n", Game.Out.ToString());
        }

        [Fact]
        public void FollowersRiseAfterTheirDelayAndStopHaltsTheChain()
        {
            MainPage page = Game.Start();
            Map world = Build(page, TwoFigures);
            Game.WaitFor(() => Game.Out.ToString().Contains("play OutGood1 volume 0.4 balance -0.5\n"), 5000);

            Stopwatch watch = Stopwatch.StartNew();
            // Finishing figure 0 starts its 500 ms link, so figure 1 at balance -0.3 must not play
            // earlier than that.
            Game.OnUi(delegate { world.SetFinished(0, 0); });
            Game.WaitFor(() => Game.Out.ToString().Contains("play OutBad1 volume 0.4 balance -0.3\n"), 5000);
            Assert.True(watch.ElapsedMilliseconds >= 500);

            page = Game.Start();
            world = Build(page, TwoFigures);
            Game.WaitFor(() => Game.Out.ToString().Contains("play OutGood1 volume 0.4 balance -0.5\n"), 5000);
            Game.OnUi(delegate
            {
                world.SetFinished(0, 0);
                world.PutIntoHole(new Personnage(world, 0, 0, Personnage.TypeBad), 0, 0);
                world.Stop();
                world.PutIntoHole(new Personnage(world, 0, 0, Personnage.TypeBonus), 0, 0);
            });
            // A figure put straight into a hole still plays after Stop.
            Assert.Contains("play OutBonus1 volume 0.4 balance -0.5\n", Game.Out.ToString());
            Thread.Sleep(800);
            // The pending 500 ms link to figure 1 was cut by Stop, so balance -0.3 never appears.
            Assert.DoesNotContain("balance -0.3", Game.Out.ToString());

            // Figure 3 follows both 1 and 2, so its link to 4 runs twice; Stop halts both runs.
            page = Game.Start();
            // Figures 0 to 4 sit at balance -0.5, -0.3, -0.1, 0.1 and 0.3. Figure 0 leads to 1 and
            // 2, and both lead to 3, all after 100 ms; figure 3 leads to the Bad figure 4 after
            // 300 ms.
            world = Build(page, "7\n6\n4\n#\n0;0;0;0\n1;1;0;0\n2;2;0;0\n3;3;0;0\n4;4;0;1\n#\n0;1;100\n0;2;100\n1;3;100\n2;3;100\n3;4;300\n");
            Game.WaitFor(() => Game.Out.ToString().Contains("balance -0.5\n"), 5000);
            Game.OnUi(delegate { world.SetFinished(0, 0); });
            Game.WaitFor(() => Game.Out.ToString().Contains("balance -0.3\n") && Game.Out.ToString().Contains("balance -0.1\n"), 5000);
            Game.OnUi(delegate
            {
                world.SetFinished(1, 0);
                world.SetFinished(2, 0);
            });
            Game.WaitFor(() => Game.Out.ToString().Contains("balance 0.1\n"), 5000);
            Thread.Sleep(200);
            Game.OnUi(delegate
            {
                world.SetFinished(3, 0);
                // Figure 3 is finished twice in a row.
                world.SetFinished(3, 0);
            });
            Game.WaitFor(() => Game.Out.ToString().Contains("play OutBad"), 5000);
            Thread.Sleep(400);
            // Output length is compared rather than a given sound, so nothing at all may be
            // printed after Stop.
            Game.OnUi(world.Stop);
            int played = Game.Out.ToString().Length;
            Thread.Sleep(800);
            Assert.Equal(played, Game.Out.ToString().Length);
        }

        [Fact]
        public void MinIsTheShortestChainAndMaxItsLatestEnd()
        {
            Map world = new Map();
            Personnage first = new Personnage(world, 0, 0, Personnage.TypeGood);
            Personnage bad = new Personnage(world, 0, 0, Personnage.TypeBad);
            first.Add(bad, 100);
            first.Add(new Personnage(world, 0, 0, Personnage.TypeBonus), 700);
            bad.Add(new Personnage(world, 0, 0, Personnage.TypeGood), 500);

            // Min takes the shorter path to an end: through bad it is 100 + 500 = 600, against 700
            // for the bonus.
            Assert.Equal(600, first.Min());
            // first.Max is 100 more than bad.Max, which is the delay of the link from first to
            // bad.
            Assert.Equal(1800, first.Max());
            Assert.Equal(1700, bad.Max());
        }

        [Fact]
        public void GetInClampsToTheEdgesAndIntParseFallsBack()
        {
            // getIn keeps a value within the bounds: -3 becomes 0, 9 becomes 5, and 3 stays 3.
            Assert.Equal(0, Map.getIn(-3, 0, 5));
            Assert.Equal(5, Map.getIn(9, 0, 5));
            Assert.Equal(3, Map.getIn(3, 0, 5));
            Assert.Equal(12, Map.IntParse("12", -1));
            // Text that is not a number gives the fallback value.
            Assert.Equal(-1, Map.IntParse("x", -1));
        }
    }
}
