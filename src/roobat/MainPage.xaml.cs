/*
 * Runs a timed whack-a-mole style game page: an intro leads to a menu, choosing Train asks the
 * world map to generate a round, and once the map reports ready the game canvas animates in. When
 * that animation completes, per-frame rendering updates the countdown and score, the map starts,
 * and a one-shot timer ends the round after duration milliseconds, after which the score panel is
 * shown. Each hole raises good, bad, bonus or free notices that update the counters and tell the
 * map the hole is finished, while State lets callers make a hole show a character and play a
 * positional sound. The Enter key's action is swapped at each step, so the same key advances from
 * intro to menu to game choice and back to the menu after a round.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;

using RoobatTestArbres;

namespace roobat
{
  public partial class MainPage : UserControl
  {

    protected enum GameType{ Bet, Train, Undefine};

    /// <summary>
    /// Set in the constructor, so it refers to the most recently constructed page.
    /// </summary>
    public static MainPage Controler;

    protected GameType Game;
    /// <summary>
    /// Action run on Enter key-up; reassigned at each screen change, and set to null during play so
    /// Enter does nothing then.
    /// </summary>
    protected EnterPressed acte_enter;
    protected ExitPressed acte_exit;
    protected string LinkForWarning;

    /// <summary>
    /// Round length in milliseconds; the end timer, the countdown text and, halved (15000), the
    /// Train map generation all use it.
    /// </summary>
    int duration = 30000; 

    private Map world;

    /// <summary>
    /// Time the round started, used to compute the remaining time each frame.
    /// </summary>
    protected DateTime counter;

    private int goods;
    private int bads;
    private int bonus;

    /// <summary>
    /// Hole controls indexed [x, y] with x from 0 to 5 and y from 0 to 3, filled by BuildHoles.
    /// </summary>
    private GraphicHole[,] holes = new GraphicHole[6, 4];

	public MainPage()
	{
        // Assigned before InitializeComponent so the static reference exists as soon as the object
        // does.
        Controler = this;
		InitializeComponent();
        Loaded += MainPage_Loaded;
	}

    void MainPage_Loaded(object sender, RoutedEventArgs e)
    {
        // The map and holes are created on Loaded instead of in the constructor, after the XAML
        // tree is available.
        world = new Map();
        world.Ready += new Map.MapReadyHandle(world_Ready);
        Game = GameType.Undefine;

        BuildHoles();
        
        LoadingCanvas.Visibility = System.Windows.Visibility.Collapsed;
        UserLogin.Text = "??";
        UserBoos.Text = "00";
        UserTrainers.Text = "00";

        this.KeyDown += new KeyEventHandler(MainPage_KeyDown);
        this.KeyUp += new KeyEventHandler(MainPage_KeyUp);

        StartCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(StartCanvas_MouseLeftButtonDown);
        // Initial Enter action leads from the intro to the menu, the same as clicking StartCanvas.
        acte_enter = new EnterPressed(GoToMenu_Disposable);

        this.MenuButtonHelp.MouseLeftButtonDown += new MouseButtonEventHandler(MenuButtonHelp_MouseLeftButtonDown);
        this.MenuButtonPlay.MouseLeftButtonDown += new MouseButtonEventHandler(MenuButtonPlay_MouseLeftButtonDown);

        MenuPlayBet.MouseLeftButtonDown += new MouseButtonEventHandler(MenuPlayBet_MouseLeftButtonDown);
        MenuPlayTrain.MouseLeftButtonDown += new MouseButtonEventHandler(MenuPlayTrain_MouseLeftButtonDown);

        ShowGame.Completed += new EventHandler(ShowGame_Completed);
        HideGame.Completed += new EventHandler(HideGame_Completed);

        HideButtonMenu.MouseLeftButtonDown += new MouseButtonEventHandler(HideButtonMenu_MouseLeftButtonDown);

        WarningButton.MouseLeftButtonDown += new MouseButtonEventHandler(WarningButton_MouseLeftButtonDown);

        GameCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(GameCanvas_MouseLeftButtonDown);
        GameCanvas.MouseMove += new MouseEventHandler(GameCanvas_MouseMove);
        GameCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(GameCanvas_MouseLeftButtonUp);

        LostFocus += new RoutedEventHandler(MainPage_LostFocus);
        GotFocus += new RoutedEventHandler(MainPage_GotFocus);
        Intro.Begin();
    }

    private void StartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        GoToMenu();
    }

    /// <summary>
    /// Key actions fire on release; each delegate is null-checked because either may be unset at
    /// any given screen.
    /// </summary>
    private void MainPage_KeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter && acte_enter != null)
            acte_enter(this);
        if (e.Key == System.Windows.Input.Key.Escape && acte_exit != null)
            acte_exit(this);
    }

    private void MainPage_KeyDown(object sender, KeyEventArgs e)
    {
       
        
    }

    private void GoToMenu()
    {
        this.StartCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.GameCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.MenuCanvas.Visibility = System.Windows.Visibility.Visible;
        this.HideCanvas.Visibility = System.Windows.Visibility.Collapsed;
        // After reaching the menu, the next Enter press opens the play choice panel.
        acte_enter = new EnterPressed(GoToGameChoice_Disposable);
    }

    /// <summary>
    /// Static with a null check so it can be stored as an EnterPressed delegate that receives the
    /// page as argument.
    /// </summary>
    private static void GoToMenu_Disposable(MainPage page)
    {
        if (page != null)
            page.GoToMenu();
    }

    private void GoToGameChoice()
    {
        this.StartCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.GameCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.MenuCanvas.Visibility = System.Windows.Visibility.Visible;
        this.HideCanvas.Visibility = System.Windows.Visibility.Collapsed;

        this.MenuCanvasHelp.Visibility = System.Windows.Visibility.Collapsed;
        this.MenuCanvasPlay.Visibility = System.Windows.Visibility.Visible;
        
    }

    private static void GoToGameChoice_Disposable(MainPage page)
    {
        if (page != null)
            page.GoToGameChoice();

    }

    private void MenuButtonPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.MenuCanvasHelp.Visibility = System.Windows.Visibility.Collapsed;
        this.MenuCanvasPlay.Visibility = System.Windows.Visibility.Visible;
    }

    private void MenuButtonHelp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.MenuCanvasHelp.Visibility = System.Windows.Visibility.Visible;
        this.MenuCanvasPlay.Visibility = System.Windows.Visibility.Collapsed;
    }

    private void MenuPlayTrain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Game = GameType.Train;
        // Only starts generation; the game screen appears later, when the map raises Ready.
        world.Generate(6, 4, duration/2);
    }

    private void MenuPlayBet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Warning("You cannot bet on this version", "http://games.example/");
    }

    void world_Ready(bool ready)
    {
        // BeginInvoke runs the UI changes on the UI thread whichever thread raised Ready; on
        // failure the player gets a warning with no link.
        this.Dispatcher.BeginInvoke(delegate
        {
            if (ready)
            {

                LoadingCanvas.Visibility = System.Windows.Visibility.Collapsed;
                GoToGame();
            }
            else
            {
                LoadingCanvas.Visibility = System.Windows.Visibility.Collapsed;
                Warning("A problem happen when creating the world please reload the page", string.Empty);
            }
        }

        );
        
    }

    private void GoToGame()
    {
        this.StartCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.GameCanvas.Visibility = System.Windows.Visibility.Visible;
        this.MenuCanvas.Visibility = System.Windows.Visibility.Collapsed;
        this.HideCanvas.Visibility = System.Windows.Visibility.Visible;
        this.HideScore.Visibility = System.Windows.Visibility.Collapsed;
        ShowGame.Begin();
        // Counters and holes are reset while the show animation runs, before ShowGame_Completed
        // starts the map and timer.
        InitGame();
        acte_enter = null;
    }

    void HideGame_Completed(object sender, EventArgs e)
    {
        HideScoreSuccess.Text = goods.ToString();
        HideScoreBad.Text = bads.ToString();
        HideScoreScore.Text = GetScore().ToString();
        HideScore.Visibility = System.Windows.Visibility.Visible;
        // After the score is shown, Enter returns to the menu.
        acte_enter = new EnterPressed(GoToMenu_Disposable);
        Game = GameType.Undefine;
    }

    void HideButtonMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        GoToMenu();
    }

   
    
    void ShowGame_Completed(object sender, EventArgs e)
    {
        // Rendering, the map and the end timer start only when the show animation finishes, so the
        // countdown begins when the board is fully shown.
        CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
        world.Start();

        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        timer.Tick += new EventHandler(timer_Tick);
        // Interval equals the whole round, 30000 ms, so the first Tick marks the end of the round.
        timer.Interval = new TimeSpan(0, 0, 0, 0, duration);
        timer.Start();
        counter = DateTime.Now;
        
    }

    void timer_Tick(object sender, EventArgs e)
    {
        ((System.Windows.Threading.DispatcherTimer)sender).Stop();
        CompositionTarget.Rendering -= CompositionTarget_Rendering;
        world.Stop();
        HideGame.Begin();
    }

    void CompositionTarget_Rendering(object sender, EventArgs e)
    {
        // Remaining seconds with one decimal: after 12340 ms elapsed, (30000 - 12340) / 1000 =
        // 17.66, shown as "17.7".
        GameTime.Text = string.Format("{0:0.0}",(duration - (DateTime.Now - counter).TotalMilliseconds) / 1000);
        GameScore.Text = GetScore().ToString();
       
    }

    private void Warning(string message, string link)
    {
        WarningText.Text = message;
        this.LinkForWarning = link;

        // Only a non-empty link makes the text clickable; the handler is removed before being
        // added so repeated warnings never stack subscriptions.
        if (LinkForWarning != null && LinkForWarning.Length != 0)
        {
            WarningText.Cursor = System.Windows.Input.Cursors.Hand;
            WarningText.MouseLeftButtonDown -= WarningLink_MouseLeftButtonDown;
            WarningText.MouseLeftButtonDown += new MouseButtonEventHandler(WarningLink_MouseLeftButtonDown);
        }
        else
        {
            WarningText.Cursor = System.Windows.Input.Cursors.Arrow;
            WarningText.MouseLeftButtonDown -= WarningLink_MouseLeftButtonDown;
        }

        // Stopping a running close animation first keeps it from hiding the new message; the open
        // animation only starts if the panel is currently collapsed, otherwise just the text
        // changes.
        CloseWarning.Stop();
        if (WarningCanvas.Visibility == System.Windows.Visibility.Collapsed)
        {
            OpenWarning.Begin();
        }
    }

    private void WarningButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        OpenWarning.Stop();
        CloseWarning.Begin();
    }

    private void WarningLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (LinkForWarning != null && LinkForWarning.Length != 0)
        {

            HtmlPopupWindowOptions windowOpt = new HtmlPopupWindowOptions();
            windowOpt.Left = 50;
            windowOpt.Top = 50;
            windowOpt.Width = 900;
            windowOpt.Height = 700;

            // new Uri throws UriFormatException if the link is not a valid absolute URI.
            Uri target = new Uri(LinkForWarning);

            // Shows the new HTML page in a new popup window.
            HtmlPage.PopupWindow(target, "new", windowOpt);
        }
    }

    /// <summary>
    /// Helper methods
    /// </summary>
    private int GetScore()
    {
        // Bad hits cost two points and bonuses give five: 10 goods, 3 bads and 1 bonus give 10 - 6
        // + 5 = 9.
        return goods - 2 * bads + 5 * bonus; 
    }

    public void BuildHoles()
    {
        int i = 0;
        // Children are taken row by row, six per row: child 7 goes to x = 7 % 6 = 1, y = 7 / 6 =
        // 1, so every child must be a GraphicHole.
        foreach (GraphicHole hole in this.GameHoles.Children)
        {
            hole.setPosition(i % 6, i / 6);
            holes[i % 6, i / 6] = hole;
            hole.NoticeBadClick += new GraphicHole.BadClickHandle(MainPage_NoticeBadClick);
            hole.NoticeBonusClick += new GraphicHole.BonusClickHandle(MainPage_NoticeBonusClick);
            hole.NoticeGoodClick += new GraphicHole.GoodClickHandle(MainPage_NoticeGoodClick);
            hole.NoticeFree += new GraphicHole.FreeHoleHandle(MainPage_NoticeFree);
            i++;

        }
    }

    /// <summary>
    /// A hole freed without a click only tells the map the hole is finished; no counter changes.
    /// </summary>
    void MainPage_NoticeFree(GraphicHole hole)
    {
        world.SetFinished(hole.X, hole.Y);
    }

    /// <summary>
    /// Each hit resets the hole, counts it and frees the map cell at the hole's coordinates, then
    /// rewinds its sound so it replays from the start even if still playing.
    /// </summary>
    void MainPage_NoticeGoodClick(GraphicHole hole)
    {
        hole.reset();
        goods++;
        world.SetFinished(hole.X, hole.Y);
        PafGood.Position = TimeSpan.Zero;
        PafGood.Play();
    }

    void MainPage_NoticeBonusClick(GraphicHole hole)
    {
        hole.reset();
        bonus++;
        world.SetFinished(hole.X, hole.Y);
        PafBonus.Position = TimeSpan.Zero;
        PafBonus.Play();
    }

    void MainPage_NoticeBadClick(GraphicHole hole)
    {
        hole.reset();
        bads++;
        world.SetFinished(hole.X, hole.Y);
        PafBad.Position = TimeSpan.Zero;
        PafBad.Play();
    }

    public void InitGame()
    {
        goods = 0;
        bads = 0;
        bonus = 0;
        

       foreach (GraphicHole hole in this.GameHoles.Children)
        {
           
            hole.reset();
            


        }

    }

    /// <summary>
    /// Makes the hole at (x, y) show a character of the given type and play a matching sound placed
    /// by position; a type matching none of the three constants does nothing.
    /// </summary>
    public void State(int x, int y, int type)
    {
        if (type == Personnage.TypeBad)
        {
            holes[x,y].PlayBad();
            PlayBadOut(x, y);
        }
        else if (type == Personnage.TypeBonus)
        {
            holes[x,y].PlayBonus();
            PlayBonusOut(x, y);
        }
        else if (type == Personnage.TypeGood)
        {
            holes[x,y].PlayGood();
            PlayGoodOut(x, y);
        }
    }
     

    #region all about the mouse
    void GameCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Mup.Visibility = System.Windows.Visibility.Collapsed;
        Mdown.Visibility = System.Windows.Visibility.Visible;
        PafSound.Position = TimeSpan.Zero;
        PafSound.Play();

    }

    void GameCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        // Pointer Y (relative to the root) sets the target scale: 0.5 at or above 100, 1 at or
        // below 500, linear between, e.g. Y = 300 gives 0.5 + 0.5 * 200 / 400 = 0.75.
        if (e.GetPosition(null).Y > 500)
        {
            ScaleTarget.ScaleX = 1;
            ScaleTarget.ScaleY = 1;

        }
        else if (e.GetPosition(null).Y < 100)
        {
            ScaleTarget.ScaleX = 0.5;
            ScaleTarget.ScaleY = 0.5;
        }
        else
        {
            ScaleTarget.ScaleX = 0.5 + 0.5 * (e.GetPosition(null).Y - 100) / (400);
            ScaleTarget.ScaleY = +0.5 + 0.5 * (e.GetPosition(null).Y - 100) / (400);
               
        }

        Canvas.SetLeft(GameTarget, e.GetPosition(null).X - GameTarget.Width*ScaleTarget.ScaleX / 2);///the image is low up in the good corner
        // The scaled target is placed so its bottom sits at the pointer, shifted down by 40 scaled
        // pixels.
        Canvas.SetTop(GameTarget, e.GetPosition(null).Y - GameTarget.Height * ScaleTarget.ScaleY + 40 *ScaleTarget.ScaleX);
    }

    void GameCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        Mup.Visibility = System.Windows.Visibility.Visible;
        Mdown.Visibility = System.Windows.Visibility.Collapsed;
    }

    void MainPage_GotFocus(object sender, RoutedEventArgs e)
    {
        Mno.Visibility = System.Windows.Visibility.Collapsed;
        
    }

    /// <summary>
    /// On focus loss the focus indicator appears and the cursor is put back to its released look,
    /// because a button-up may not arrive while focus is elsewhere.
    /// </summary>
    void MainPage_LostFocus(object sender, RoutedEventArgs e)
    {
        Mno.Visibility = System.Windows.Visibility.Visible;
        Mup.Visibility = System.Windows.Visibility.Visible;
        Mdown.Visibility = System.Windows.Visibility.Collapsed;
    }
    #endregion


    #region play out
    int indexGood = 0;
    int indexBad = 0;
    int indexBonus = 0;
    /// <summary>
    /// Cycles over five media elements so up to five of these sounds can overlap; the index is
    /// advanced before use, so the order is 1, 2, 3, 4, 0.
    /// </summary>
    void PlayGoodOut(int x, int y)
    {
        indexGood = (indexGood + 1) % 5;
        switch (indexGood)
        {
            case 0:
                UseMedia(OutGood0, x, y);
                break;

            case 1:
                UseMedia(OutGood1, x, y);
                break;

            case 2:
                UseMedia(OutGood2, x, y);
                break;
            case 3:
                UseMedia(OutGood3, x, y);
                break;
            case 4:
                UseMedia(OutGood4, x, y);
                break;
        }
    }

    /// <summary>
    /// Same five-element rotation as PlayGoodOut, with its own index.
    /// </summary>
    void PlayBadOut(int x, int y)
    {
        indexBad = (indexBad + 1) % 5;
        switch (indexBad)
        {
            case 0:
                UseMedia(OutBad0, x, y);
                break;

            case 1:
                UseMedia(OutBad1, x, y);
                break;

            case 2:
                UseMedia(OutBad2, x, y);
                break;
            case 3:
                UseMedia(OutBad3, x, y);
                break;
            case 4:
                UseMedia(OutBad4, x, y);
                break;
        }
    }

    /// <summary>
    /// Same five-element rotation as PlayGoodOut, with its own index.
    /// </summary>
    void PlayBonusOut(int x, int y)
    {
        indexBonus = (indexBonus + 1) % 5;
        switch (indexBonus)
        {
            case 0:
                UseMedia(OutBonus0, x, y);
                break;

            case 1:
                UseMedia(OutBonus1, x, y);
                break;

            case 2:
                UseMedia(OutBonus2, x, y);
                break;
            case 3:
                UseMedia(OutBonus3, x, y);
                break;
            case 4:
                UseMedia(OutBonus4, x, y);
                break;
        }
    }

    protected void UseMedia(MediaElement media, int x, int y)
    {
        // Volume rises with the row index y, from 0.4 in row 0 to 1 in row 3.
        media.Volume = 0.4+0.2 * y;
        // Stereo balance follows the column: x = 0 gives -0.5, x = 5 gives 0.5.
        media.Balance = -0.5 + 0.2 * x;
        media.Position = TimeSpan.Zero;
        media.Play();
    }
    #endregion


    /// <summary>
    /// Rewinds and restarts the song each time it ends, so it loops.
    /// </summary>
    private void Song_MediaEnded(object sender, RoutedEventArgs e)
    {
        Song.Position = TimeSpan.Zero;
        Song.Play();
    }
  }
}
