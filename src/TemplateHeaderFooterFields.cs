/*
 * Supplies the fields that report header and footer templates bind to: project, author company,
 * report collection, report, licence and localized labels. Each getter reads from the objects
 * handed to the constructor when it is called. When its source object is missing it returns an
 * empty string, or null for images and rich text. Header and footer content is looked up in the
 * report collection first and taken from the project only when the collection has none. Localized
 * text uses the printing culture of the collection setting, or English when no setting was given.
 * The display-name methods map a template field name to a resource key, and Dispose drops all
 * references.
 */
using System;
using System.Globalization;
using System.Linq;
using DevExpress.Data;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public class TemplateHeaderFooterFields : IDisplayNameProvider
    {
        //Outer Objects
        private Project _project;
        private ReportCollection _reportCollection;
        private ReportCollectionSetting _setting;
        private Report _report;
        private LicenceCoreData _licence;
        /// <summary>
        /// Guards Dispose so the references are cleared only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Any argument may be null, since most getters check the object they need.
        /// LicenceWithLeadingText requires both aLicence and aSetting.
        /// </summary>
        public TemplateHeaderFooterFields(Project aProject, ReportCollection aReportCollection,
            ReportCollectionSetting aSetting, Report aReport, LicenceCoreData aLicence)
        {
            _project = aProject;
            _reportCollection = aReportCollection;
            _setting = aSetting;
            _report = aReport;
            _licence = aLicence;
        }

        //Project and Collection
        public string ProjectShort
        {
            get
            {
                if (_project == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectShort;
                }
            }
        }

        /// <summary>
        /// For ProjectShort P12 the result is the localized word for Project, a colon, a space and
        /// P12.
        /// </summary>
        public string ProjectShortWithLeadingText
        {
            get
            {
                if (_project == null)
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("{0} {1}", ProjectWithColonStringLocalizing, _project.ProjectShort);
                }
            }
        }

        public string ProjectLong
        {
            get
            {
                if (_project == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectLong;
                }
            }
        }

        public string ProjectLongWithLeadingText
        {
            get
            {
                if (_project == null)
                {
                    return string.Empty;
                }
                else
                {
                    return string.Format("{0} {1}", ProjectWithColonStringLocalizing, _project.ProjectLong);
                }
            }
        }

        //Author Address
        public string AuthorCompanyShort
        {
            get
            {
                // Empty when either the project or its author is missing; the same two checks
                // guard every author field.
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectAuthor.CompanyShort;
                }
            }
        }

        public string AuthorCompanyLong
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectAuthor.CompanyLong;
                }
            }
        }

        public string AuthorCompanyAddress
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectAuthor.CompanyAddress;
                }
            }
        }

        public string AuthorCompanyPostalCode
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    // The postal code is taken from the author's post box postal code field.
                    return _project.ProjectAuthor.CompanyPostBoxPostalCode;
                }
            }
        }

        public string AuthorCompanyCity
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _project.ProjectAuthor.CompanyCity;
                }
            }
        }

        public string AuthorCompanyMail
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    // A third check covers an author without a default mail address. The telephone
                    // and function getters below follow the same pattern.
                    if (_project.ProjectAuthor.CompanyDefaultMailAddress == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return _project.ProjectAuthor.CompanyDefaultMailAddress.Address;
                    }

                }
            }
        }
        public string AuthorCompanyTelephone
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    if (_project.ProjectAuthor.CompanyDefaultTelephone == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return _project.ProjectAuthor.CompanyDefaultTelephone.Number;
                    }

                }
            }
        }

        public string AuthorCompanyFunctionShort
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    if (_project.ProjectAuthor.CompanyDefaultFunction == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return _project.ProjectAuthor.CompanyDefaultFunction.FunctionShort;
                    }

                }
            }
        }

        public string AuthorCompanyFunctionLong
        {
            get
            {
                if (_project == null || _project.ProjectAuthor == null)
                {
                    return string.Empty;
                }
                else
                {
                    if (_project.ProjectAuthor.CompanyDefaultFunction == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return _project.ProjectAuthor.CompanyDefaultFunction.FunctionLong;
                    }

                }
            }
        }

        //Collection
        public string CollectionShort
        {
            get
            {
                if (_reportCollection == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _reportCollection.CollectionShort;
                }
            }
        }

        public string CollectionLong
        {
            get
            {
                if (_reportCollection == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _reportCollection.CollectionLong;
                }
            }
        }

        /// <summary>
        /// Returns the collection's global report title.
        /// </summary>
        public string CollectionReportTitle
        {
            get
            {
                if (_reportCollection == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _reportCollection.GlobalReportTitle;
                }
            }
        }

        //Header
        public byte[] HeaderImage
        {
            get
            {
                // Collection header images take precedence over project ones. Only entries with a
                // BinaryImage count, so a collection entry without image data is skipped and the
                // project is still searched. Example: a collection header entry lacking
                // BinaryImage plus a valid project header returns the project image.
                byte[] image = null;
                HeaderFooterImageBase img = null;

                //Get First Collection Header Image
                if (_reportCollection != null && _reportCollection.HeaderFooterImages != null)
                {
                    if (_reportCollection.HeaderFooterImages.Any(s => s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Header && s.BinaryImage != null))
                    {
                        img = _reportCollection.HeaderFooterImages.FirstOrDefault(s =>
                            s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Header && s.BinaryImage != null);
                    }
                }

                //Get First Project Header Image
                if (img == null && _project != null && _project.HeaderFooterImages != null)
                {
                    if (_project.HeaderFooterImages.Any(s => s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Header && s.BinaryImage != null))
                    {
                        img = _project.HeaderFooterImages.FirstOrDefault(s =>
                            s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Header && s.BinaryImage != null);
                    }
                }

                if (img != null && img.BinaryImage != null)
                {
                    // The bytes come from ModifiedOrOriginalImage. Null is returned when neither
                    // source has a usable header image.
                    image = img.BinaryImage.ModifiedOrOriginalImage;
                }

                return image;
            }
        }

        public string HeaderRichText
        {
            get
            {
                // Whether a source is used depends on its plain HeaderText not being blank, while
                // the value returned is its HeaderRTF. Example: a collection with blank HeaderText
                // but stored RTF falls through to the project.
                string rtf = null;

                //If exists take the Collection Header RichText else the Project Header RichText
                if (_reportCollection != null && !string.IsNullOrWhiteSpace(_reportCollection.HeaderText))
                {
                    rtf = _reportCollection.HeaderRTF;
                }
                else if (_project != null && !string.IsNullOrWhiteSpace(_project.HeaderText))
                {
                    rtf = _project.HeaderRTF;
                }

                // Null, not an empty string, when neither source has header text.
                return rtf;
            }
        }

        //Footer
        public byte[] FooterImage
        {
            get
            {
                // Same precedence and BinaryImage filter as HeaderImage, applied to footer
                // entries.
                byte[] image = null;
                HeaderFooterImageBase img = null;

                //Get First Collection Footer Image
                if (_reportCollection != null && _reportCollection.HeaderFooterImages != null)
                {
                    if (_reportCollection.HeaderFooterImages.Any(s => s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Footer && s.BinaryImage != null))
                    {
                        img = _reportCollection.HeaderFooterImages.FirstOrDefault(s =>
                            s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Footer && s.BinaryImage != null);
                    }
                }

                //Get First Project Footer Image
                if (img == null && _project != null && _project.HeaderFooterImages != null)
                {
                    if (_project.HeaderFooterImages.Any(s => s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Footer && s.BinaryImage != null))
                    {
                        img = _project.HeaderFooterImages.FirstOrDefault(s =>
                            s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Footer && s.BinaryImage != null);
                    }
                }

                if (img != null && img.BinaryImage != null)
                {
                    image = img.BinaryImage.ModifiedOrOriginalImage;
                }

                return image;
            }
        }

        public string FooterRichText
        {
            get
            {
                // Same rule as HeaderRichText: FooterText decides which source is used, and
                // FooterRTF is returned.
                string rtf = null;

                //If exists take the Collection Footer RichText else the Project Footer RichText
                if (_reportCollection != null && !string.IsNullOrWhiteSpace(_reportCollection.FooterText))
                {
                    rtf = _reportCollection.FooterRTF;
                }
                else if (_project != null && !string.IsNullOrWhiteSpace(_project.FooterText))
                {
                    rtf = _project.FooterRTF;
                }

                return rtf;
            }
        }

        //Report
        public string ReportCode
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _report.ReportCode;
                }
            }
        }

        public string DocumentNumber
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    // The plain-text document number is built by the report itself.
                    return _report.DocumentNumberInPlainText();
                }
            }
        }

        public string ReportMeetingDate
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }

                // Without a meeting date the creation date is used, formatted with the culture
                // alone. A meeting date uses that culture's short date pattern d.
                if (_report.MeetingDate == null)
                {
                    return _report.CreationDate.ToString(_targetCulture);
                }
                else
                {
                    return _report.MeetingDate.Value.ToString("d", _targetCulture);
                }
            }
        }

        public string ReportCodeAndMeetingDateFormatted
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }

                // Joins four parts with single spaces: the localized number label, ReportCode, the
                // localized word for on, and ReportMeetingDate. Both labels use the printing
                // culture.
                return string.Format("{0} {1} {2} {3}",
                    ProLocalization.resMan.GetString("Number_Colon", _targetCulture), ReportCode,
                    ProLocalization.resMan.GetString("On", _targetCulture),
                    ReportMeetingDate);
            }
        }

        public string ReportSubject
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _report.ReportSubject;
                }
            }
        }

        public string ReportMeetingPlace
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    return _report.MeetingPlace;
                }
            }
        }

        public string ReportMeetingPlaceAndDate
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    // Joins place, the localized word for on and ReportMeetingDate with spaces. A
                    // null MeetingPlace formats as empty, leaving a leading space.
                    return string.Format("{0} {1} {2}", _report.MeetingPlace,
                        ProLocalization.resMan.GetString("On", _targetCulture), ReportMeetingDate);
                }
            }
        }

        public string ReportStatus
        {
            get
            {
                if (_report == null)
                {
                    return string.Empty;
                }
                else
                {
                    // A report without a status model gives an empty string. Otherwise the report
                    // builds the localized status text for the printing culture.
                    if (_report.ReportStatusModel == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return _report.GetReportStatusLocalizedString(_targetCulture, true);
                    }
                }
            }
        }

        public string ProjectStringLocalizing
        {
            // Looked up in the printing culture. GetDataSourceDisplayName and GetLocalizedName, by
            // contrast, call GetString without a culture and so use the current UI culture.
            get { return ProLocalization.resMan.GetString("Project", _targetCulture); }
        }

           public string ProjectWithColonStringLocalizing
           {
               get { return string.Format("{0}:", ProLocalization.resMan.GetString("Project", _targetCulture)); }
           }

        public string LicenceName
        {
            get
            {
                if (_licence == null)
                {
                    // This fixed, untranslated text is returned when no licence was supplied.
                    return "Licence not found!";
                }
                else
                {
                    return _licence.LicenceCustomerName;
                }
            }

        }

        public string LicenceWithLeadingText
        {
            get
            {
                // Neither the licence nor the setting is checked for null here, and the culture is
                // read from the setting itself.
                return _licence.GetMandatoryLicenceString(_setting.CultureInfoForPrinting, true);

            }

        }

        /// <summary>
        /// A new CultureInfo for en is created on every read when no setting is present. All
        /// localized getters and date formats go through this.
        /// </summary>
        private CultureInfo _targetCulture
        {
            get
            {
                if (_setting == null)
                {
                    return new CultureInfo("en");
                }
                else
                {
                    return _setting.CultureInfoForPrinting;
                }
            }
        }

        #region Interface ProgrammaticIdentity

        /// <summary>
        /// Fields of this Class cannot be built by a Query as User-Defined Fields. (As they have to be converted first.)<br/>
        /// Hence it has to return a Default-Value to be able to allow the User to build such a Query with this Source.
        /// </summary>
        /// <returns></returns>
        public string GetDataSourceDisplayName()
        {
            // Uses a fixed resource key, so every instance shows the same source name.
            return ProLocalization.resMan.GetString("HeaderFooterTemplateSource");
        }

        /// <summary>
        /// Fields of this Class cannot be built by a Query as User-Defined Fields. (As they have to be converted first.)<br/>
        /// Hence it has to return a Default-Value to be able to allow the User to build such a Query with this Source.
        /// </summary>
        /// <param name="fieldAccessors"></param>
        /// <returns></returns>
        string IDisplayNameProvider.GetFieldDisplayName(string[] fieldAccessors)
        {
            // Only the last accessor matters. Example: accessors Report and ProjectShort give the
            // key Template_ProjectShort.
            string fieldName = fieldAccessors[fieldAccessors.Length - 1];

            return GetLocalizedName(fieldName);
        }

        #endregion

        #region Interface INameProvider

        public string GetLocalizedName(string aFieldName)
        {
            // Prefixes the field name with Template_ to form the resource key. A field with no
            // resource yields null from GetString.
            return ProLocalization.resMan.GetString("Template_" + aFieldName);
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposes all class properties!
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes all class properties!
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Only the references are dropped; the referenced objects are not disposed here.
            // Afterwards the null-checked getters return their empty values.
            _project = null;
            _reportCollection = null;
            _setting = null;
            _report = null;
            _licence = null;

            _disposed = true;
        }

        #endregion
    }
}
