// Stand-in for the ArcObjects mapping library (ESRI.ArcGIS.Carto): the feature layer, with only the
// members that the plug-in and its host call.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    /// <summary>
    /// A layer drawing a feature class.
    /// </summary>
    public interface IFeatureLayer
    {
        IFeatureClass FeatureClass { get; set; }
    }

    /// <summary>
    /// A feature layer of a map.
    /// </summary>
    public class FeatureLayerClass : IFeatureLayer
    {
        public IFeatureClass FeatureClass { get; set; }
    }
}
