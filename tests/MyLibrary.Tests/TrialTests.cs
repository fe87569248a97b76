using System.Linq;
using System.Reflection;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MyLibrary.Screen;
using ObneLin.GameStateManagement;
using Xunit;

namespace MyLibrary.Tests
{
    [Collection("Game")]
    public class TrialTests
    {
        readonly GameHost host;

        public TrialTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// In the trial "Moby Dick" opens the sell screen, where X makes the marketplace offer and
        /// B leaves; "Frankenstein" opens, and its pause menu's Return to Library asks, then goes
        /// back to the main menu alone.
        /// </summary>
        [Fact]
        public void TrialSellsLockedBooksAndOpensTheOthers()
        {
            host.Home();
            host.Choose("Browse Books");
            host.WaitForTop<ChooseBookScreen>();
            host.Choose("Moby Dick");
            host.WaitForTop<SellScreen>();
            int offers = Guide.MarketplaceShownCount;
            host.Press(Buttons.X);
            Assert.Equal(offers + 1, Guide.MarketplaceShownCount);
            host.Press(Buttons.B);
            host.WaitForTop<ChooseBookScreen>();

            host.Choose("Frankenstein");
            host.WaitFor(() => GameplayScreenL.bookFileName == "frankenstein" && host.Screens.Any(s => s is GameplayScreenL), "the book", 60);
            host.Frames(5);
            if (host.Top is SlideshowScreen)
            {
                host.Press(Buttons.B);
            }
            host.WaitForTop<GameplayScreenL>();
            host.Press(Buttons.Start);
            host.WaitForTop<PauseMenuScreenL>();
            host.Choose("Return to Library");
            host.WaitForTop<MessageBoxScreen>();
            host.Press(Buttons.A);
            host.WaitForTop<MainMenuScreenL>();
            Assert.DoesNotContain(host.Screens, s => s is SellScreen);
        }

        /// <summary>
        /// Trailers lists the three ads, their titles in italics also before any book was opened,
        /// and Back, loads their images in the background and shows the selected one's.
        /// </summary>
        [Fact]
        public void TrailersShowTheSelectedAdsImage()
        {
            FieldInfo boldFont = typeof(MenuEntry).GetField("BoldFont", BindingFlags.NonPublic | BindingFlags.Static);
            string lastOpenedBook = host.Get(() => SettingsL.Instance.lastOpenedBook);
            host.Do(() => { boldFont.SetValue(null, null); SettingsL.Instance.lastOpenedBook = null; });
            host.Do(() => host.ScreenManager.AddScreen(new MainMenuScreenL(), null));
            host.WaitForTop<MainMenuScreenL>();
            host.Do(() => SettingsL.Instance.lastOpenedBook = lastOpenedBook);
            Assert.NotNull(host.Get(() => boldFont.GetValue(null)));
            host.Choose("Trailers");
            AdScreen ads = host.WaitForTop<AdScreen>();
            Assert.Equal(4, host.Get(() => ads.Entries().Count));
            host.WaitFor(() => (int)typeof(AdScreen).GetField("LastLoaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ads) == 2, "the ad images");
            host.Press(Buttons.DPadDown);
            Assert.Equal(1, host.Get(() => typeof(AdScreen).GetField("currentAd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ads)));
            host.Press(Buttons.B);
            host.WaitForTop<MainMenuScreenL>();
        }

        /// <summary>
        /// The main menu's purchase entry makes the offer to a profile allowed to buy, and
        /// otherwise asks to sign in.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PurchaseEntryOffersTheFullVersion(bool allowPurchase)
        {
            host.Home();
            host.Do(() =>
            {
                SignedInGamer.SignOut(PlayerIndex.One);
                SignedInGamer.SignIn(PlayerIndex.One, "Buyer", allowPurchaseContent: allowPurchase);
            });
            try
            {
                int offers = Guide.MarketplaceShownCount;
                host.Choose("Purchase Full Version");
                Assert.Equal(allowPurchase ? offers + 1 : offers, Guide.MarketplaceShownCount);
                Assert.Equal(!allowPurchase, host.Top is NotificationBoxScreen);
                if (!allowPurchase)
                {
                    host.Press(Buttons.A);
                }
            }
            finally
            {
                host.Do(() =>
                {
                    SignedInGamer.SignOut(PlayerIndex.One);
                    SignedInGamer.SignIn(PlayerIndex.One, "Reader");
                });
            }
        }

        /// <summary>
        /// A purchase made on the sell screen closes it, the library thanks once, and the main
        /// menu no longer offers the full version.
        /// </summary>
        [Fact]
        public void FullVersionClosesTheSellScreenAndThanksOnce()
        {
            host.Home();
            host.Choose("Browse Books");
            host.WaitForTop<ChooseBookScreen>();
            host.Choose("Moby Dick");
            host.WaitForTop<SellScreen>();
            try
            {
                host.Do(() => Guide.SimulatedFullVersion = true);
                host.WaitForTop<NotificationBoxScreen>();
                Assert.DoesNotContain(host.Screens, s => s is SellScreen && !s.IsExiting);
                host.Press(Buttons.A);
                host.WaitForTop<ChooseBookScreen>();
                host.Frames(5);
                Assert.IsType<ChooseBookScreen>(host.Top);
                Assert.DoesNotContain("Purchase Full Version", host.Get(() => new MainMenuScreenL().Entries().Select(e => e.Text).ToList()));
            }
            finally
            {
                Guide.SimulatedFullVersion = false;
                GameConstants.Instance().PurchaseDetected = false;
            }
        }

    }
}
