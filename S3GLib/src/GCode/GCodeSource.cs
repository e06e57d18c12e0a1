using System;
using System.Collections;
using System.Collections.Generic;

namespace S3GLib.GCode
{
	/** A source of Gcodes. Can be something as simple as an array of primitives
	 * like {"G0 X0.00 Y0.00", "G0 X0.00 Y1.00"}.
	 */
    public class GCodeSource : IEnumerable<String>, IEnumerator<String>
    {
        /// <summary>
        /// The cursor starts on line 0, which Current reads, and MoveNext steps to the next line. A
        /// foreach runs over the lines on an enumerator of its own and leaves the cursor alone.
        /// </summary>
        private int index = 0;
        private List<String> asList = new List<String>();
        

        public void Add(String line)
        {
            asList.Add(line);
        }
        public int getLineCount()
        {
            return asList.Count;
        }

        public IEnumerator<String> GetEnumerator()
        {
            return asList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            return;
        }

        /// <summary>
        /// Tells whether the current position is past the last line
        /// </summary>
        /// <returns>true if no lines remain</returns>
        public bool Finished()
        {
            // True once the index is at or beyond Count, which means it is true right away for an
            // empty list.
            return (index + 1) > asList.Count;   
        }


        public bool MoveNext()
        {
            this.index++;
            return index < asList.Count;
        }


        public void Reset()
        {
            this.index = 0;
        }


        public String Current
        {
            get { return asList[index]; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }


        public void Append(List<String> list)
        {
            foreach (String s in list)
            {
                this.asList.Add(s);
            }
        }


        public void Insert(List<String> list, int pos)
        {
            this.asList.InsertRange(pos, list);
        }


        public void Insert(String s, int pos)
        {
            this.asList.Insert(pos, s);
        }


        public void SetList(List<String> list)
        {
            // Keeps the caller's list by reference, so later changes on either side are seen by
            // both. The cursor is not reset.
            this.asList = list;
        }
    }
}
