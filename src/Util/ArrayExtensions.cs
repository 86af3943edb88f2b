/*
 * Joins any number of arrays into one in argument order, sizing the result to the summed lengths
 * and copying each array in at a running offset.
 */
using System.Linq;

namespace Util
{
    public class ArrayExtensions
    {
        public static T[] ConcatArrays<T>(params T[][] list)
        {
            var result = new T[list.Sum(a => a.Length)];

            var offset = 0;
            
            for (var x = 0; x < list.Length; x++)
            {
                list[x].CopyTo(result, offset);
                offset += list[x].Length;
            }
            return result;
        }
    }
}
