/*
 * Stand-in for the high-resolution timer class that both programs keep a field of.
 * Only its constructor is called, so it holds nothing.
 */
public class HiPerfTimer
{
    public HiPerfTimer()
    {
    }
}
