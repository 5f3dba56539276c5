/*
 * Drives the animation of one hole. Each character type (good, bad, bonus) has a Go and an End
 * storyboard that play back to back, and six flags track which storyboard is running. Starting a
 * new play first stops whatever is running through reset. When an End storyboard completes, the
 * hole raises NoticeFree. Clicks on the Good, Bad or Bonus element raise the matching Notice
 * event, and clicks on Good or Bad also show a Paf or explosion canvas that is collapsed again
 * when its storyboard finishes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using roobat;

namespace roobat
{
    public partial class GraphicHole : UserControl
    {
        /// <summary>
        /// After any Play call, at most one of these flags is true, because reset clears them all
        /// before the new Go flag is set, and each Go completion clears its own flag before setting
        /// the End flag.
        /// </summary>
        private bool GoGoodPlaying = false;
        private bool EndGoodPlaying = false;
        private bool GoBadPlaying = false;
        private bool EndBadPlaying = false;
        private bool GoBonusPlaying = false;
        private bool EndBonusPlaying = false;
        private int x;

        private int y;


        public GraphicHole() {
            InitializeComponent();
            // Every Go completion chains into its End storyboard, and every End completion raises
            // NoticeFree.
            GoGood.Completed += new EventHandler(GoGood_Completed);
            EndGood.Completed += new EventHandler(EndGood_Completed);
            GoBad.Completed += new EventHandler(GoBad_Completed);
            EndBad.Completed += new EventHandler(EndBad_Completed);
            GoBonus.Completed += new EventHandler(GoBonus_Completed);
            EndBonus.Completed += new EventHandler(EndBonus_Completed);
            Good.MouseLeftButtonDown += new MouseButtonEventHandler(Good_MouseLeftButtonDown);
            Bad.MouseLeftButtonDown += new MouseButtonEventHandler(Bad_MouseLeftButtonDown);
            Bonus.MouseLeftButtonDown += new MouseButtonEventHandler(Bonus_MouseLeftButtonDown);
            BoumExSto.Completed += new EventHandler(BoumExSto_Completed);
            PafSto.Completed += new EventHandler(PafSto_Completed);
        }

        private void PafSto_Completed(object sender, EventArgs e) {
            CanvasPaf.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void BoumExSto_Completed(object sender, EventArgs e) {
            CanvasExplose.Visibility = System.Windows.Visibility.Collapsed;
        }

        public int X {
            get { return x; }
        }

        public int Y {
            get { return y; }
        }

        /// <summary>
        /// Each Notice event passes the hole itself, so one handler can serve many holes and read X
        /// and Y to find which one was clicked.
        /// </summary>
        public delegate void FreeHoleHandle(GraphicHole hole);

        public event FreeHoleHandle NoticeFree;

        public delegate void BadClickHandle(GraphicHole hole);

        public event BadClickHandle NoticeBadClick;

        public delegate void GoodClickHandle(GraphicHole hole);

        public event GoodClickHandle NoticeGoodClick;

        public delegate void BonusClickHandle(GraphicHole hole);

        public event BonusClickHandle NoticeBonusClick;


        public void setPosition(int ix,int iy)
        {
            x=ix;
            y=iy;
        }



        private void Bonus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(NoticeBonusClick != null)
            {
                NoticeBonusClick(this);
            }
        }

        /// <summary>
        /// The click is reported before the explosion starts, and the canvas stays visible until
        /// BoumExSto_Completed collapses it.
        /// </summary>
        private void Bad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if(NoticeBadClick != null)
            {
                NoticeBadClick(this);
            }
            CanvasExplose.Visibility = System.Windows.Visibility.Visible;
            BoumExSto.Begin();
        }

        private void Good_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			if(NoticeGoodClick != null)
            {
			    NoticeGoodClick(this);
            }
			CanvasPaf.Visibility = System.Windows.Visibility.Visible;
			PafSto.Begin();
        }


        public void PlayBad()
        {
            // A running storyboard of any type is stopped first, so that only one animation drives
            // the hole at a time.
            if(GoBadPlaying ||EndBadPlaying ||GoGoodPlaying ||EndGoodPlaying ||GoBonusPlaying ||EndBonusPlaying)
            {
                reset();
            }
            GoBad.Begin();
            // The flag is set after Begin so that a later Play call or reset knows GoBad must be
            // stopped.
            GoBadPlaying=true;
        }

        private void GoBad_Completed(object sender, EventArgs e)
        {
            GoBadPlaying=false;           
            EndBadPlaying = true;
            EndBad.Begin();
        }

        private void EndBad_Completed(object sender, EventArgs e)
        {
            EndBadPlaying=false;
            // Raised only after the full Go-then-End sequence, which tells listeners the hole can
            // be used again.
            if(NoticeFree != null) {
                NoticeFree(this);
			}
        }

        public void PlayBonus()
        {
            if(GoBadPlaying ||EndBadPlaying ||GoGoodPlaying ||EndGoodPlaying ||GoBonusPlaying ||EndBonusPlaying)
            {
                reset();
            }
            GoBonus.Begin();
            GoBonusPlaying=true;
        }

        private void GoBonus_Completed(object sender, EventArgs e)
        {
            GoBonusPlaying=false;           
            EndBonusPlaying = true;
            EndBonus.Begin();
        }

        private void EndBonus_Completed(object sender, EventArgs e)
        {
            EndBonusPlaying=false;
            if(NoticeFree != null) {
                NoticeFree(this);
			}
        }

        public void PlayGood()
        {
            if(GoBadPlaying ||EndBadPlaying ||GoGoodPlaying ||EndGoodPlaying ||GoBonusPlaying ||EndBonusPlaying)
            {
                reset();
            }
            GoGood.Begin();
            GoGoodPlaying=true;
        }

        public void reset()
        {
            // Within each pair only one of Go or End can be running, so an else-if check is
            // enough; each flag is cleared before its storyboard is stopped.
            if(GoGoodPlaying)
            {
                GoGoodPlaying=false;
                GoGood.Stop();
            }
            else if(EndGoodPlaying)
            {
                EndGoodPlaying=false;
                EndGood.Stop();
            }

            if(GoBadPlaying)
            {
                GoBadPlaying=false;
                GoBad.Stop();
            }
            else if(EndBadPlaying)
            {
                EndBadPlaying=false;
                EndBad.Stop();
            }

            if(GoBonusPlaying)
            {
                GoBonusPlaying=false;
                GoBonus.Stop();
            }
            else if(EndBonusPlaying)
            {
                EndBonusPlaying=false;
                EndBonus.Stop();
            }
			// Whatever was stopped, all three figures are returned to a Canvas.Top of 130, so the
			// next Go storyboard starts from the same place.
			Canvas.SetTop(Good, 130);
		    Canvas.SetTop(Bad, 130);
		    Canvas.SetTop(Bonus, 130);
        }

        private void GoGood_Completed(object sender, EventArgs e)
        {
            GoGoodPlaying=false;           
            EndGoodPlaying = true;
            EndGood.Begin();
        }

        private void EndGood_Completed(object sender, EventArgs e)
        {
            EndGoodPlaying=false;
            // As on the bad and bonus paths, the good sequence frees the hole only once EndGood
            // finishes.
            if(NoticeFree != null) {
                NoticeFree(this);
			}
        }
    }
}
