using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;

namespace SurveyDrivers_ArcGIS
{
    public partial class ArcMapExtensionSurveyDrivers
    {
        #region Document events

        /// <summary>
        /// Keeps the document's events in m_docEvents, which SetUpContextMenuButton casts back to the
        /// document, and joins them to the three handlers.
        /// </summary>
        private void SetUpDocumentEvent(IDocument pDocument)
        {
            m_docEvents = (IDocumentEvents_Event)pDocument;
            m_docEvents.NewDocument += new IDocumentEvents_NewDocumentEventHandler(ArcMapExtensionSurveyDrivers_NewDocument);
            m_docEvents.OpenDocument += new IDocumentEvents_OpenDocumentEventHandler(ArcMapExtensionSurveyDrivers_OpenDocument);
            m_docEvents.BeforeCloseDocument += new IDocumentEvents_BeforeCloseDocumentEventHandler(ArcMapExtensionSurveyDrivers_BeforeCloseDocument);
        }

        #endregion
    }
}
