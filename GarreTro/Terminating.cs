/*
 * Holds one static flag, State, which starts false and Set turns on.
 */
namespace GarreTro
{
    public static class Terminating
    {
        public static bool State { get; private set; }

        public static void Set() => State = true;
    }
}
