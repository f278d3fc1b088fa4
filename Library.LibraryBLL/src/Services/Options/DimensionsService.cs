/*
 * Computes the application window size for the primary screen. The screen width and height replace
 * param1 and param2 in the configured query, and the first returned row supplies the dimensions.
 * Its Top and Left are then set so the window is centred. When the query returns no rows,
 * Dimensions stays null.
 */
using Library.DAL;
using Library.LibraryBLL.Base.ResultSet;
using Library.LibraryBLL.Services.Qeraat;
using System.Windows;
using System.Xml;

namespace Library.LibraryBLL.Services.Options
{
    public class DimensionsService
    {
        private IDatabase m_db = null;
        private XmlNode m_xn = null;
        
        private DimensionsDTO m_dimensions = null;

        public DimensionsService(IDatabase db, XmlNode xn)
        {
            m_db = db;
            m_xn = xn;
            m_dimensions = null;

            double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;

            ResultSetList<DimensionsDTO> rslt = new ResultSetList<DimensionsDTO>(m_db.LoadTable(m_xn.Attributes["Query"].Value.Replace("param1", primaryScreenWidth.ToString()).Replace("param2", primaryScreenHeight.ToString()), false));
            if (rslt.RowsCount != 0)
            {
                m_dimensions = rslt[0];
                // Centring example: a 1920x1080 screen with a 1200x800 window gives Top 140 and
                // Left 360.
                m_dimensions.App_Top = (primaryScreenHeight -m_dimensions.App_Height) / 2;
                m_dimensions.App_Left = (primaryScreenWidth - m_dimensions.App_Width) / 2;
            }
        }

        public DimensionsDTO Dimensions { get { return m_dimensions; } }
    }
}
