// Stand-in for the ArcObjects system library (ESRI.ArcGIS.esriSystem): unique ids, arrays, folder listings
// and property sets, with only the members that the plug-in and its host call.
using System;
using System.Collections.Generic;
using System.IO;

namespace ESRI.ArcGIS.esriSystem
{
    #region UID

    /// <summary>
    /// A unique id of a class: a ProgId or a Guid in braces.
    /// </summary>
    public interface UID
    {
        object Value { get; set; }
    }

    /// <summary>
    /// Holds a ProgId or Guid string.
    /// </summary>
    public class UIDClass : UID
    {
        private object m_value;

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }

    #endregion

    #region Array

    /// <summary>
    /// An ordered list of objects.
    /// </summary>
    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object unk);
    }

    /// <summary>
    /// A list of objects, in the order they were added.
    /// </summary>
    public class ArrayClass : IArray
    {
        private readonly List<object> m_elements = new List<object>();

        public int Count
        {
            get { return m_elements.Count; }
        }

        public object get_Element(int index)
        {
            return m_elements[index];
        }

        public void Add(object unk)
        {
            m_elements.Add(unk);
        }
    }

    #endregion

    #region File names

    /// <summary>
    /// A folder listing that the host hands to workspace factory helpers, which may take names out of it.
    /// </summary>
    public interface IFileNames
    {
        void Add(string fileName);
        string Next();
        bool IsDirectory();
        void Reset();
        void Remove();
    }

    /// <summary>
    /// Full paths of a folder's entries. Next moves to the following entry, IsDirectory and Remove act on
    /// the entry Next returned last.
    /// </summary>
    public class FileNamesClass : IFileNames
    {
        private readonly List<string> m_names = new List<string>();
        private int m_current = -1;

        public void Add(string fileName)
        {
            m_names.Add(fileName);
        }

        public string Next()
        {
            if (m_current + 1 >= m_names.Count)
            {
                m_current = m_names.Count;
                return null;
            }
            m_current++;
            return m_names[m_current];
        }

        public bool IsDirectory()
        {
            return m_current >= 0 && m_current < m_names.Count && Directory.Exists(m_names[m_current]);
        }

        public void Reset()
        {
            m_current = -1;
        }

        public void Remove()
        {
            // The next call to Next gives the entry that followed the removed one.
            if (m_current >= 0 && m_current < m_names.Count)
            {
                m_names.RemoveAt(m_current);
                m_current--;
            }
        }
    }

    #endregion

    #region Property set

    /// <summary>
    /// A set of named properties; the metadata property sets implement it.
    /// </summary>
    public interface IPropertySet
    {
    }

    #endregion
}
