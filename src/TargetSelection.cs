/*
 * Ways to choose targets, from none up to all of them.
 */
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

public enum TargetSelection
{
    None = 0,
    Nearest = 1,
    Random = 2,
    All = 3,
}
