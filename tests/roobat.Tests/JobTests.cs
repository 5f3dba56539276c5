using System.Windows;
using Silverlight;
using Xunit;

namespace roobat.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartShowsTheStartScreen()
        {
            MainPage page = Game.Start();

            string shown = Host.Command("show");
            Assert.Equal(Visibility.Collapsed, page.LoadingCanvas.Visibility);
            Assert.Contains("StartCanvas\n", shown);
            Assert.Contains("UserLogin \"??\"\n", shown);
            Assert.Contains("UserBoos \"00\"\n", shown);
            Assert.Contains("UserTrainers \"00\"\n", shown);
        }
    }
}
