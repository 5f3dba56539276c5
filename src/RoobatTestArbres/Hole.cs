/*
 * Keeps a first-in-first-out queue of characters waiting at cell (x, y), and passes the type of
 * the character at the head to roobat.MainPage.Controler.State each time a new head appears.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace RoobatTestArbres
{
    class Hole
    {
        Queue<Personnage> nexts;
        int x;
        int y;
        public Hole(int inx,int iny)
        {
            nexts = new Queue<Personnage>();
            x=inx;
            y=iny;
        }

        public void Next()
        {
            if (nexts.Count != 0)
            {
                // The head is dequeued before its Next runs, so Peek below sees the following
                // character; on an empty queue Next does nothing.
                nexts.Dequeue().Next();
                if (nexts.Count != 0)
                {
                    roobat.MainPage.Controler.State(x, y, nexts.Peek().Type);
                }
            }
        }

        public void Add(Personnage pgs)
        {
            nexts.Enqueue(pgs);
            if (nexts.Count == 1)
            {
                roobat.MainPage.Controler.State(x, y, nexts.Peek().Type);
            }
        }

        public void Clear()
        {
            nexts.Clear();
        }
    }
}
