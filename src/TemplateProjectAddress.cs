/*
 * Wraps a project and a filter string for address templates, exposing the project's names, the
 * filter and which address book is meant. A null filter is stored as an empty string.
 */
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class TemplateProjectAddress
    {
        //External Objects
        private Project _project;
        private string _filter = string.Empty;

        public TemplateProjectAddress(Project aProject, string aFilter)
        {
            _project = aProject;
            _filter = aFilter == null ? string.Empty : aFilter;
        }

        /// <summary>
        /// Creates a Project with empty short and long names, so _project is not null and
        /// Addressbook returns the project address book text. Only a null project passed to the
        /// other constructor yields the central address book text.
        /// </summary>
        public TemplateProjectAddress(string aFilter)
        {
            _project = new Project() { ProjectShort = string.Empty, ProjectLong = string.Empty };
            _filter = aFilter == null ? string.Empty : aFilter;
        }

        public string Addressbook
        {
            get
            {
                if (_project == null)
                {
                    return ProLocalization.resMan.GetString("CentralAddressbook");
                }
                else
                {
                    return ProLocalization.resMan.GetString("ProjectAddressBook");
                }
            }
        }

        public string ProjectShort
        {
            get
            {
                if (_project != null)
                {
                    return _project.ProjectShort;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string ProjectLong
        {
            get
            {
                if (_project != null)
                {
                    return _project.ProjectLong;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string ProjectComplete
        {
            get
            {
                if (_project == null)
                {
                    return string.Empty;
                }
                else
                {
                    // ProjectComplete is taken from the project as is; only a null project gives
                    // an empty string.
                    return _project.ProjectComplete;
                }
            }
        }

        public string Filter
        {
            get { return _filter; }
        }
    }
}
