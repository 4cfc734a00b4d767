using ESRI.ArcGIS.Framework;
using System;
using System.Windows.Forms;

namespace SurveyDrivers_ArcGIS
{
    static public class GenUtil
    {
        /// <summary>
        /// Wraps the main window handle of the host application so dialogs can be given an owner.
        /// </summary>
        static public IWin32Window GetAppWinRef()
        {
            IApplication pApplication = GetAppRef();
            System.IntPtr hWnd = new System.IntPtr(pApplication.hWnd);
            // The host's main window is not a .NET window, so it has no NativeWindow until one is
            // attached to its handle here, once.
            NativeWindow pWindow = NativeWindow.FromHandle(hWnd);
            if (pWindow == null)
            {
                pWindow = new NativeWindow();
                pWindow.AssignHandle(hWnd);
            }
            return pWindow;

        }

        static public IApplication GetAppRef()
        {
            // Gets the running application through its AppRef class. This only works inside
            // the host process.
            Type tAppRef = typeof(AppRefClass);
            Object _AppRef = Activator.CreateInstance(tAppRef);
            IApplication pApplication = _AppRef as IApplication;
            return pApplication;
        }

        /// <summary> Returns a non-null result of an input variable.
        /// </summary>
        /// <remarks> This function is similar to ISNULL in SQL - useful to pass something into functions that wont' take nulls</remarks>
        /// <param name="input">Variable</param>
        /// <param name="replacement">Constant if input is null</param>
        /// <returns>Returns input if not null or replacement value if not.</returns>

        static public object NVL(object input, object replacement = null)
        {
            // Any sentinel that ObjectIsNull accepts is also swapped out, not just null. For
            // example, NVL(9999999, 0) returns 0.
            if (ObjectIsNull(input)) return replacement;
            return input;
        }

        /// <summary> Checks to see if a variable contains a null.
        /// </summary>
        /// <param name="myObject">Any .net variable</param>
        /// <returns>Returns true if null or variants thereof are in variable.</returns>
        static public bool ObjectIsNull(object myObject)
        {
            // Dates equal to 2000-12-31 are treated as null.
            DateTime myDate = new DateTime(2000, 12, 31);

            if (myObject == null || myObject == System.DBNull.Value)
                return true;

            // Matches on the exact runtime type name. A boxed short or float therefore never
            // counts as a sentinel.
            switch (myObject.GetType().FullName)
            {
                case "System.Int32":
                    if ((int)myObject == 9999999)
                        return true;
                    break;
                case "System.Int64":
                    if ((long)myObject == 9999999)
                        return true;
                    break;
                case "System.Double":
                    // This is an exact floating-point comparison, so only a value that is exactly
                    // 0.0001 matches.
                    if ((double)myObject == 0.0001)
                        return true;
                    break;
                case "System.String":
                    if ((string)myObject == "")
                        return true;
                    break;
                case "System.DateTime":
                    if ((DateTime)myObject == myDate)
                        return true;
                    break;
            }

            return false;
        }
    }
}
