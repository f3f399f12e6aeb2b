using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// A list for a using block; Dispose empties it.
    /// </summary>
    public class ListComponent<T> : IDisposable
    {
        public List<T> List { get; } = new List<T>();

        public static ListComponent<T> Create()
        {
            return new ListComponent<T>();
        }

        public void Dispose()
        {
            List.Clear();
        }
    }
}
