using System.Collections.Generic;

namespace Assets.Scripts
{
    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), each swap drawn with the engine's Random.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
