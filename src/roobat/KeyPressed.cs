/*
 * Declares two delegate types, each taking a MainPage and returning nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using RoobatTestArbres;

namespace roobat
{
    public delegate void EnterPressed(MainPage page);
    public delegate void ExitPressed(MainPage page);
}
