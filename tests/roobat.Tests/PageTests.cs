/*
 * Drives a freshly started game through Host.Command strings such as show, click, key, move, blur,
 * focus and end, then checks the result. The assertions read the text from show as one line per
 * visible element name, with any text content in quotes after the name. They treat Game.Out as the
 * log of played sounds and opened popups. Every test calls Game.Start first, and some call it
 * again midway, to get a clean page and empty writers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Silverlight;
using Xunit;

namespace roobat.Tests
{
    public class PageTests
    {
        [Fact]
        public void StartShowsTheStartScreen()
        {
            MainPage page = Game.Start();

            string shown = Host.Command("show");
            // LoadingCanvas is checked on the page object itself, since show lists only visible
            // elements.
            Assert.Equal(Visibility.Collapsed, page.LoadingCanvas.Visibility);
            Assert.Contains("StartCanvas\n", shown);
            Assert.DoesNotContain("MenuCanvas\n", shown);
            // Before any login the user name shows "??" and both counters show two-digit zeros.
            Assert.Contains("UserLogin \"??\"\n", shown);
            Assert.Contains("UserBoos \"00\"\n", shown);
            Assert.Contains("UserTrainers \"00\"\n", shown);
        }

        [Fact]
        public void ClickOrEnterOpensTheMenuAndItsPanels()
        {
            Game.Start();
            Assert.Equal(string.Empty, Host.Command("click StartCanvas"));
            string shown = Host.Command("show");
            Assert.Contains("MenuCanvas\n", shown);
            Assert.DoesNotContain("StartCanvas\n", shown);

            // A second Start checks the keyboard route: the first Enter leaves the start screen
            // for the menu, and the second Enter opens the play panel.
            Game.Start();
            Host.Command("key Enter");
            Assert.Contains("MenuCanvas\n", Host.Command("show"));
            Assert.DoesNotContain("MenuCanvasPlay\n", Host.Command("show"));
            Host.Command("key Enter");
            Assert.Contains("MenuCanvasPlay\n", Host.Command("show"));

            // The help and play panels exclude each other, so switching shows one and hides the
            // other.
            Host.Command("click MenuButtonHelp");
            shown = Host.Command("show");
            Assert.Contains("MenuCanvasHelp\n", shown);
            Assert.DoesNotContain("MenuCanvasPlay\n", shown);
            Host.Command("click MenuButtonPlay");
            shown = Host.Command("show");
            Assert.DoesNotContain("MenuCanvasHelp\n", shown);
            Assert.Contains("MenuCanvasPlay\n", shown);
        }

        [Fact]
        public void TrainingRoundCountsHitsAndEndsInTheSummary()
        {
            Game.Start();
            Host.Command("key Enter");
            Host.Command("key Enter");
            // Two Enter presses reach the play panel, and MenuPlayTrain starts a training round.
            Host.Command("click MenuPlayTrain");
            int goods = 0, bads = 0, bonus = 0;
            double firstTime = 0, lastTime = 0;
            Stopwatch watch = Stopwatch.StartNew();
            string shown;
            // Polls show every 50 ms until the summary appears, and fails if the round runs past
            // 40 seconds.
            while (!(shown = Host.Command("show")).Contains("HideScore\n"))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(40), "the round does not end");
                // GameTime is read as a countdown: firstTime keeps the first non-empty value and
                // lastTime the latest.
                Match time = Regex.Match(shown, "GameTime \"(.*)\"");
                if (time.Success && time.Groups[1].Value.Length != 0)
                {
                    lastTime = double.Parse(time.Groups[1].Value);
                    firstTime = firstTime == 0 ? lastTime : firstTime;
                }
                // Multiline lets ^ and $ match each shown line, such as GameHoles.7.Bad.
                foreach (Match figure in Regex.Matches(shown, @"^(GameHoles\.\d+)\.(Good|Bad|Bonus)$", RegexOptions.Multiline))
                {
                    // Splitting GameHoles.7.Bad on dots gives the hole number at index 1.
                    int hole = int.Parse(figure.Value.Split('.')[1]);
                    // Six holes per row: the row sets volume and the column sets balance. For hole
                    // 7 this gives row 1 and column 1, so the expected line has volume 0.6 and
                    // balance -0.3, with a digit after the kind name, as in OutBad1.
                    string sound = string.Format(CultureInfo.InvariantCulture, "play Out{0}\\d volume {1:0.##} balance {2:0.##}\n", figure.Groups[2].Value, 0.4 + 0.2 * (hole / 6), -0.5 + 0.2 * (hole % 6));
                    Assert.Matches(sound, Game.Out.ToString());
                    Assert.Equal(string.Empty, Host.Command("click " + figure.Value));
                    // A clicked figure is removed from the shown list at once.
                    Assert.DoesNotContain(figure.Value + "\n", Host.Command("show"));
                    if (figure.Groups[2].Value == "Good")
                    {
                        goods++;
                        // A good hit leaves CanvasPaf in its hole, a bad hit leaves CanvasExplose,
                        // and a bonus only plays its sound.
                        Assert.Contains(figure.Groups[1].Value + ".CanvasPaf\n", Host.Command("show"));
                        Assert.Contains("play PafGood", Game.Out.ToString());
                    }
                    else if (figure.Groups[2].Value == "Bad")
                    {
                        bads++;
                        Assert.Contains(figure.Groups[1].Value + ".CanvasExplose\n", Host.Command("show"));
                        Assert.Contains("play PafBad", Game.Out.ToString());
                    }
                    else
                    {
                        bonus++;
                        Assert.Contains("play PafBonus", Game.Out.ToString());
                    }
                }
                Thread.Sleep(50);
            }
            // The round lasts about 30 seconds: more than 29 seconds pass, the first shown time is
            // between 25 and 30, and the last is between 0 and 1.
            Assert.True(watch.Elapsed > TimeSpan.FromSeconds(29));
            Assert.True(goods + bads + bonus > 0);
            Assert.InRange(firstTime, 25, 30);
            Assert.InRange(lastTime, 0, 1);
            Assert.Contains("HideScoreSuccess \"" + goods + "\"\n", shown);
            Assert.Contains("HideScoreBad \"" + bads + "\"\n", shown);
            // The score is goods minus twice bads plus five times bonus; for example, 4 goods, 1
            // bad and 1 bonus give 4 - 2 + 5 = 7.
            Assert.Contains("HideScoreScore \"" + (goods - 2 * bads + 5 * bonus) + "\"\n", shown);

            // Once the summary is up, no figure may rise, so the count of Out sounds must stay the
            // same over 2 seconds.
            int played = Regex.Matches(Game.Out.ToString(), "play Out").Count;
            Thread.Sleep(2000);
            Assert.Equal(played, Regex.Matches(Game.Out.ToString(), "play Out").Count);

            Host.Command("key Enter");
            Assert.Contains("MenuCanvas\n", Host.Command("show"));
        }

        [Fact]
        public void BetWarnsWithALinkThatOpensInAPopup()
        {
            Game.Start();
            Host.Command("key Enter");
            Host.Command("key Enter");
            Host.Command("click MenuPlayBet");
            // Bet does not start a round; it shows a warning instead.
            Assert.Contains("WarningText \"You cannot bet on this version\"\n", Host.Command("show"));

            Host.Command("click WarningText");
            Assert.Contains("popup http://games.example/\n", Game.Out.ToString());

            // Closing the warning hides it, and clicking Bet again brings it back, so the warning
            // appears every time.
            Host.Command("click WarningButton");
            Assert.DoesNotContain("WarningCanvas\n", Host.Command("show"));
            Host.Command("click MenuPlayBet");
            Assert.Contains("WarningCanvas\n", Host.Command("show"));
        }

        [Fact]
        public void TargetFollowsThePointerAndShowsPressAndFocus()
        {
            MainPage page = Game.Start();
            // The click already left the start screen, so one Enter is enough to reach the play
            // panel.
            Host.Command("click StartCanvas");
            Host.Command("key Enter");
            Host.Command("click MenuPlayTrain");
            // The game canvas may not appear at once, so this polls for it.
            Game.WaitFor(() => Host.Command("show").Contains("GameCanvas\n"), 5000);

            // The expected numbers fit scale = 0.45 + y / 1000, with the target placed at x - 50 *
            // scale and y - 60 * scale. At (200, 300) that gives scale 0.75, left 162.5 and top
            // 255.
            Host.Command("move GameCanvas 400 50");
            Assert.Equal(0.5, page.ScaleTarget.ScaleX);
            Assert.Equal(0.5, page.ScaleTarget.ScaleY);
            Assert.Equal(375, Canvas.GetLeft(page.GameTarget));
            Assert.Equal(20, Canvas.GetTop(page.GameTarget));
            Host.Command("move GameCanvas 200 300");
            Assert.Equal(0.75, page.ScaleTarget.ScaleY);
            Assert.Equal(162.5, Canvas.GetLeft(page.GameTarget));
            Assert.Equal(255, Canvas.GetTop(page.GameTarget));
            Host.Command("move GameCanvas 100 550");
            Assert.Equal(1, page.ScaleTarget.ScaleX);
            Assert.Equal(490, Canvas.GetTop(page.GameTarget));

            // After a full click, PafSound has played and the up image is shown while the down
            // image is collapsed.
            Host.Command("click GameCanvas");
            Assert.Contains("play PafSound", Game.Out.ToString());
            Assert.Equal(Visibility.Visible, page.Mup.Visibility);
            Assert.Equal(Visibility.Collapsed, page.Mdown.Visibility);

            // Losing focus shows Mno, and regaining focus hides it again.
            Host.Command("blur");
            Assert.Equal(Visibility.Visible, page.Mno.Visibility);
            Host.Command("focus");
            Assert.Equal(Visibility.Collapsed, page.Mno.Visibility);
        }

        [Fact]
        public void ErrorOnTheUiThreadIsReportedAndTheGameGoesOn()
        {
            Game.Start();
            // The exception is thrown on the dispatcher, so the report reaches Game.Error later
            // and the test polls for it.
            Deployment.Current.Dispatcher.BeginInvoke(delegate { throw new InvalidOperationException("broken"); });
            Game.WaitFor(() => Game.Error.ToString().Contains("eval throw new Error(\"Unhandled Error in Silverlight Application broken"), 5000);

            // The game still reacts to input after the error.
            Host.Command("click StartCanvas");
            Assert.Contains("MenuCanvas\n", Host.Command("show"));
        }

        [Fact]
        public void SongPlaysAgainWhenItEnds()
        {
            MainPage page = Game.Start();
            // Moving the song near its end before the end event lets the test see that the
            // position is reset to zero and the song replayed at volume 0.5 and balance 0.
            page.Song.Position = TimeSpan.FromSeconds(90);
            Host.Command("end Song");
            Assert.Equal(TimeSpan.Zero, page.Song.Position);
            Assert.Contains("play Song volume 0.5 balance 0\n", Game.Out.ToString());
        }
    }
}
