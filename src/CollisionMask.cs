/*
 * Single-bit values, so they combine into masks with bitwise OR: Tree and Food together give 33.
 */
using UnityEngine;

public class CollisionMask
{
    public static int Tree = 1 << 0;
    public static int TreeStem = 1 << 1;
    public static int Animal = 1 << 2;
    public static int SubFoilage = 1 << 3;
    public static int SolidSubFoilage = 1 << 4;
    public static int Food = 1 << 5;
    public static int Nest = 1 << 6;
}
