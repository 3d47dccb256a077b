/*
 * Loads the ProjectActivities element into an observable list of project activities. The
 * reflection loop fills each VO. Parse then sets a status colour from EmployeeTimeActive and a
 * text colour from the app's resource dictionary, depending on Completed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using elleDor.Interfaces;
using elleDor.Services.VO;
using elleDor.Services.VO.Projects;
using elleDor.Classes.Tools;
using Xamarin.Forms;

namespace elleDor.Services.Results.Projects
{
	public class ProjectActivitiesList : ObservableCollection<ProjectActivityVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("ProjectActivities");
            if (xeElement == null)
                return;
            foreach (XElement xeProjectActivity in xeElement.Elements("ProjectActivity"))
            {
                // An empty-pair ProjectActivity stops the loop.
                if (xeProjectActivity.ToString() == "<ProjectActivity></ProjectActivity>")
                    break;

                ProjectActivityVO voProjectActivityVO = new ProjectActivityVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(ProjectActivityVO).GetProperties())
                    voProjectActivityVO.setPropValue(propertyInfo, xeProjectActivity);

                // The status colour is reset to transparent for every activity, replacing any
                // reflected value, and turns green only when EmployeeTimeActive is true.
                voProjectActivityVO.StatusColor = Color.Transparent.ToHexString();
                if (voProjectActivityVO.EmployeeTimeActive)
                    voProjectActivityVO.StatusColor = ColorConstants.Green.ToHexString();
                // Looks up PrimaryTextColor in Application.Current.Resources and casts it to
                // Color, so Parse needs a running Application whose resources hold both keys as
                // Color values.
                voProjectActivityVO.CompletedTextColor = ((Color)Application.Current.Resources["PrimaryTextColor"]).GetHexString();
                // Completed activities get SecondaryTextColor instead.
                if (voProjectActivityVO.Completed)
                    voProjectActivityVO.CompletedTextColor = ((Color)Application.Current.Resources["SecondaryTextColor"]).GetHexString();

                this.Add(voProjectActivityVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (ProjectActivityVO voProjectActivityVO in this)
            {
                sb.bAppend(voProjectActivityVO.ToString(false));
                sb.bAppend("----");
            }
            return sb.sString;
        }
        #endregion

        #region Abfragen
        /// <summary>
        /// Wenn der gescrollte Eintrag der letzte ist
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool ItemIsLast(ProjectActivityVO o)
        {
            // This only gives true once RecordCount has been set above the number of loaded items;
            // until then it returns false.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
