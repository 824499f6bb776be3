/*
 * Plain data holder: a device address, a count and fixed-size integer and string arrays, with no
 * behaviour.
 */
namespace RIDCMC
{
    public class ClsRIDCMC
    {
        public int address;
        public int number;
        public int[,] Com_Set = new int[3, 2];
        public int[] add = new int[32];
        public string[] name1 = new string[16];
        public string[,] name = new string[16, 12];
    }
}
