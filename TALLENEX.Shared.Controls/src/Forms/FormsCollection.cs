/*
 * Keeps forms in insertion order in one ArrayList, allows duplicates, and supports add, remove,
 * indexed access and enumeration.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls.Forms
{
    public class FormsCollection : IEnumerable
    {
        private ArrayList c = new ArrayList();
        public void Add(Form f)
        {
            c.Add(f);
        }

        public void Remove(Form f)
        {
            try
            {
                // Removes only the first entry that is the same reference as f; if nothing
                // matches, the list is unchanged.
                for (int i = 0; i <= c.Count - 1; i++)
                {
                    if (f == c[i])
                    {
                        c.RemoveAt(i);
                        break;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// An index outside 0 to Count - 1 throws from the ArrayList indexer.
        /// </summary>
        public Form Item(int index)
        {
            return (Form)c[index];
        }

        public virtual IEnumerator GetEnumerator()
        {
            return c.GetEnumerator();
        }
    }
}
