/*
 * Holds a width-by-height grid of Hole objects and a tree of Personnage joined by timed links. The
 * tree is built either from text (SetBuild, then Build) or at random (Generate). Both run on a new
 * thread and report through Ready, which is raised from that worker thread. Start executes the
 * root Personnage, and Stop stops it and clears every hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RoobatTestArbres
{
    class Map
    {
        public delegate void MapReadyHandle(bool ready);

        /// <summary>
        /// Shared by all maps and overwritten by each Build with the first text line, or -1 when
        /// that line is not a number.
        /// </summary>
        public static int ID = 0;
        private Hole[,] holes;
        private int height, width;
        private int duration;
        private String tmpfile;
        private Personnage first;
        private List<Personnage> personnages;
        public event MapReadyHandle Ready;

        public Map()
        {
        }

        public void SetFinished(int x, int y)
        {
            holes[x, y].Next();
        }

        public void SetBuild(String file)
        {
            if (file == null || file.Length == 0)
            {
                return;
            }
            tmpfile = file;
        }

        /// <summary>
        /// Does nothing until SetBuild has stored non-empty text.
        /// </summary>
        public void Build()
        {
            if (tmpfile == null || tmpfile.Length == 0)
            {
                return;
            }
            ThreadStart start = new ThreadStart(Builder);
            Thread th = new Thread(start);
            th.Start();
        }

        protected void Builder()
        {
            // The text is lowercased, and spaces and carriage returns are removed before splitting
            // on newlines, so "3 ; 4\r" becomes "3;4".
            var lines = tmpfile.ToLower().Replace(" ", String.Empty).Replace("\r", String.Empty).Split('\n');
            int l = 0;

            // The first three lines hold the ID, the width and the height.
            ID = IntParse(lines[l++], -1);
            width = IntParse(lines[l++], -1);
            height = IntParse(lines[l++], -1);

            while (l < lines.Length && !lines[l++].Contains("#"));

            // Lines after the header are skipped up to and including the first line that contains
            // '#'. A missing width or height aborts the build with Ready(false).
            if (width == -1 || height == -1)
            {
                if (Ready != null)
                {
                    Ready(false);
                }
                return;
            }

            holes = new Hole[width, height];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    holes[i, j] = new Hole(i, j);
                }
            }

            personnages = new List<Personnage>();
            Dictionary<int, Personnage> pers = new Dictionary<int, Personnage>();

            // Character lines read "key;x;y;type"; blank lines are skipped, a repeated key overwrites
            // the earlier entry, and a non-numeric field throws out of this build thread.
            while (l < lines.Length && !lines[l].Contains("#") && lines.Length != 0)
            {
                if (lines[l].Length != 0)
                {
                    int[] tmp = IntParseMulti(lines[l]);

                    pers[tmp[0]] = new Personnage(this, tmp[1], tmp[2], tmp[3]);
                }
                l++;
            }

            foreach (Personnage p in pers.Values)
            {
                personnages.Add(p);
            }

            // Key 0 is the root that Start executes. Without it the build fails, although the
            // characters read so far stay in personnages.
            if (!pers.ContainsKey(0) || pers[0] == null)
            {
                if (Ready != null)
                {
                    Ready(false);
                }
                return;
            }
            first = pers[0];

            l++;    // commentaires

            // Link lines read "from;to;delay". An unknown key throws KeyNotFoundException out of
            // the build thread.
            while (l < lines.Length && !lines[l].Contains("#"))
            {
                if (lines[l].Length != 0)
                {
                    int[] tmp = IntParseMulti(lines[l]);
                    pers[tmp[0]].Add(pers[tmp[1]], tmp[2]);
                }
                l++;
            }
            {
                lines = null;

                if (Ready != null)
                {
                    Ready(true);
                }
            }
        }

        /// <summary>
        /// Returns false when no build or generation has set a root yet.
        /// </summary>
        public bool Start()
        {
            if (first != null)
            {
                first.Execute();
                return true;
            }
            return false;
        }

        public void Stop()
        {
            if (first != null)
            {
                first.Stop();
                foreach (Hole hole in holes)
                {
                    hole.Clear();
                }
            }
        }

        public void PutIntoHole(Personnage pgs, int x, int y)
        {
            // Out-of-range coordinates are clamped to the grid, so with width 10 an x of 12
            // becomes 9 and an x of -3 becomes 0.
            x = getIn(x, 0, width - 1);
            y = getIn(y, 0, height - 1);
            holes[x, y].Add(pgs);
        }

        /*
         * Automatic
         */

        public void Generate(int wd, int ht, int dur)
        {
            // The sizes and the target duration are stored before the thread starts, because the
            // parameterless Generate reads them from the fields.
            width = wd;
            height = ht;
            duration = dur;
            ThreadStart start = new ThreadStart(Generate);
            Thread th = new Thread(start);
            th.Start();
        }

        protected void Generate()
        {
            holes = new Hole[width, height];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    holes[i, j] = new Hole(i, j);
                }
            }

            personnages = new List<Personnage>();
            // The seed is the number of seconds since midnight.
            Random rd = new Random((int)(DateTime.Now - DateTime.Today).TotalSeconds);
            Queue<Personnage> restants = new Queue<Personnage>();

            first = new Personnage(this, rd.Next(width), rd.Next(height), getType(rd.Next(10)));
            restants.Enqueue(first);

            // The tree grows breadth-first, giving children to the oldest queued node until
            // first.Min() reaches duration.
            while (first.Min() < duration)
            {
                Personnage tmp = restants.Dequeue();
                personnages.Add(tmp);

                Personnage fils = new Personnage(this, rd.Next(width), rd.Next(height), getType(rd.Next(10)));
                // Each expanded node gets one child delayed 300 to 1799 ms.
                tmp.Add(fils, rd.Next(1500)+300);
                restants.Enqueue(fils);

                // Draws of 7, 8 or 9, that is 3 in 10, add a second child delayed 300 to 1299 ms.
                if (rd.Next(10) >= 7)
                {
                    fils = new Personnage(this, rd.Next(width), rd.Next(height), getType(rd.Next(10)));
                    tmp.Add(fils, rd.Next(1000) + 300);
                    restants.Enqueue(fils);
                }
            }

            // Nodes still queued become leaves, so personnages ends up listing every node created.
            while (restants.Count != 0)
            {
                personnages.Add(restants.Dequeue());
            }

            if (Ready != null)
            {
                Ready(true);
            }
        }

        /// <summary>
        /// For rd from 0 to 9: 9 gives a bonus (1 in 10), 7 or 8 gives bad (2 in 10), and 0 to 6
        /// gives good.
        /// </summary>
        protected int getType(int rd)
        {
            if (rd >= 9)
                return Personnage.TypeBonus;
            if (rd >= 7)
                return Personnage.TypeBad;
            return Personnage.TypeGood;
        }

        public static int getIn(int val, int min, int max)
        {
            if (val < min)
                return min;
            if (val >= max)
                return max;
            return val;
        }

        /// <summary>
        /// Any parse failure, a null line included, returns defaultValue.
        /// </summary>
        public static int IntParse(String line, int defaultValue)
        {
            try
            {
                return int.Parse(line);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Every ';'-separated field must be an integer, otherwise int.Parse throws.
        /// </summary>
        public static int[] IntParseMulti(String line)
        {
            String[] tmp = line.Split(';');
            int[] ret = new int[tmp.Length];
            for (int i = 0; i < tmp.Length; i++)
            {
                ret[i] = int.Parse(tmp[i]);
            }
            return ret;
        }
    }
}
