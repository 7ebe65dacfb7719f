/*
 * Holds one static int-to-int dictionary shared by the whole process; the constructor does
 * nothing.
 */
using System.Collections.Generic;

namespace RallaTro.Desktop.classes
{
    public class ImageIndexes
    {
        public static Dictionary<int, int> dImageIndexes = new Dictionary<int, int>();
        public ImageIndexes()
        {
        }
    }
}
