/*
 * Builds an observable list of projects from the Projects element. The reflection loop fills each
 * ProjectVO, and Parse then adjusts two display colours.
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
	public class ProjectList : ObservableCollection<ProjectVO>, IResult
	{
        public int RecordCount = 0;

        #region IResult
        public void Parse(XElement root)
        {
            XElement xeElement = root.Element("Projects");
            if (xeElement == null)
                return;
            foreach (XElement xeProjects in xeElement.Elements("Project"))
            {
                // An empty-pair Project stops the loop; items already added stay.
                if (xeProjects.ToString() == "<Project></Project>")
                    break;

                ProjectVO voProjectVO = new ProjectVO();
                foreach (System.Reflection.PropertyInfo propertyInfo in typeof(ProjectVO).GetProperties())
                    voProjectVO.setPropValue(propertyInfo, xeProjects);

                // A status colour from the reflected data is kept; transparent is only the
                // fallback when string.IsNullOrEmpty holds.
                if (string.IsNullOrEmpty(voProjectVO.StatusColor))
                    voProjectVO.StatusColor = ColorConstants.Transparent.GetHexString();
                // The text colour comes from the app resources: PrimaryTextColor normally,
                // SecondaryTextColor for completed projects. Both keys must exist with Color
                // values while Parse runs.
                voProjectVO.CompletedTextColor = ((Color) Application.Current.Resources["PrimaryTextColor"]).GetHexString();
                if (voProjectVO.IsCompleted)
                    voProjectVO.CompletedTextColor = ((Color) Application.Current.Resources["SecondaryTextColor"]).GetHexString();

                this.Add(voProjectVO);
            }
        }
        #endregion

        #region string
        public override string ToString()
        {
            FastString sb = new FastString();
            foreach (ProjectVO voProjectVO in this)
            {
                sb.bAppend(voProjectVO.ToString(false));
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
        public bool ItemIsLast(ProjectVO o)
        {
            // Example: with 15 of RecordCount 40 loaded, the item at index 14 yields true and any
            // other item yields false.
            return this.IndexOf(o) == this.Count - 1 && this.Count < this.RecordCount;
        }
        #endregion
    }
}
