using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;

namespace SurveyDrivers_ArcGIS
{
    public partial class SvyViewSourceTab
    {
        #region Activation

        /// <summary>
        /// Follows the catalog's selection from now on and loads the current location.
        /// </summary>
        public void Activate(IGxApplication Application, IGxCatalog Catalog)
        {
            m_GxSelectionEvents = (IGxSelectionEvents_Event)Application.Selection;
            m_GxSelectionEvents.OnSelectionChanged += new IGxSelectionEvents_OnSelectionChangedEventHandler(SelectionChanged);
            SetLocation(Application.Selection.Location);
        }

        /// <summary>
        /// Ends editing as a selection change does and stops following the selection.
        /// </summary>
        private void DeactivateHelper()
        {
            TextEditorUtil.StopEditing(false);
            if (m_GxSelectionEvents != null)
                m_GxSelectionEvents.OnSelectionChanged -= new IGxSelectionEvents_OnSelectionChangedEventHandler(SelectionChanged);
            m_GxSelectionEvents = null;
        }

        #endregion
    }
}
