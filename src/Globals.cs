public class Globals
{
    // 0 while the touch is not on a UI area, so a press may start a stroke.
    public static int TouchInArea = 0;
}
