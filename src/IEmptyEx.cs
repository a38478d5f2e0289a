/*
 * Extension helpers on any IEmpty that ignore the receiver and count a null argument or zero-count
 * list as empty.
 */
using System.Collections.Generic;
namespace MHW.Mod
{
    public static class IEmptyEx
    {
        public static bool IsEmpty<T>(this IEmpty empty, T obj) where T : IEmpty
        {
            return obj == null || obj.IsEmpty();
        }
        public static bool IsEmptyList<T>(this IEmpty empty, List<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
