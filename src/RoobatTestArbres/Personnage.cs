/*
 * Models a character of one of three types placed at a cell of a Map, with Link objects that pair
 * following characters with durations. Execute hands the character to the map's hole at its
 * coordinates, Next executes every outgoing link and Stop stops them all. Min and Max combine the
 * values returned by each link's Min and Max.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using roobat;

namespace RoobatTestArbres
{
    class Personnage
    {
        public const int TypeGood=0;
        public const int TypeBad=1;
        public const int TypeBonus=2;
        private List<Link> nexts;// descendants
        private Map world;
        private int hx;
        private int hy;
        private int type;


        public int X
        {
            get { return hx; }
        }
        public int Y
        {
            get { return hy; }
        }

        public List<Link> Nexts
        {
            get { return nexts; }
        }

        public int Type
        {
            get { return type; }
        }

        public Personnage(Map w,int x,int y,int t)
        {
            nexts = new List<Link>();
            world = w;
            hx = x;
            hy = y;
            type = t;
        }

        public void Add(Personnage nx , int dur)
        {
  
            nexts.Add(new Link(nx, dur));
        }

        public void Stop()
        {
            foreach (Link l in nexts)
            {
                l.Stop();
            }
        }
        /// <summary>
        /// Indexed by type (TypeGood 0, TypeBad 1, TypeBonus 2), so Max throws
        /// IndexOutOfRangeException for any other type.
        /// </summary>
        static public int[] duration={1200,1400,900};

        public void Execute()
        {
            world.PutIntoHole(this, hx, hy);
        }

        public void Next()
        {
            foreach (Link l in nexts)
            {
                l.Execute();
            }
        }

        public int Min()
        {
            if (nexts.Count==0)
            {
                // With no links the minimum is 0; otherwise it is the smallest value that any
                // link's Min returns.
                return 0;
            }
            int result=int.MaxValue;
            int current;
            foreach (Link l in nexts)
            {
                current = l.Min();
                if (current < result)
                {
                    result= current;
                }
            }
            return result;
        }

        public int Max()
        {
            if (nexts.Count == 0)
            {
                return duration[this.type];
            }
            // Starts from this character's own duration, so the result never drops below it: a
            // bonus character whose links return 500 and 1300 gives 1300, but with links returning
            // only 500 it gives 900.
            int result = duration[this.type];
            int current;
            foreach (Link l in nexts)
            {
                current = l.Max();
                if (current > result)
                {
                    result = current;
                }
            }
            return result;
        }
    }
}
