/*
 * Abstract database base for a review request between a requester and a reviewer. The requester is
 * either a company or an employee; the reviewer is identified through company or employee project
 * data. Unmapped helpers format the review code, describe the bound task item when the concrete
 * type is TaskItemReviewRequest, and give a localized status from the current user's side.
 * GetRequesterAndReviewerIdAndType resolves which requester and reviewer IDs apply and stores them
 * in private fields. RequesterIsCompany, RequesterId, ReviewerIsCompany and ReviewerId only return
 * those stored values, so they read false and 0 until that method has been called.
 */
using Newtonsoft.Json;
using Gartetix.GartetixX.Log;
using System;
using System.ComponentModel.DataAnnotations.Schema;

using System.Text;
using System.ComponentModel.DataAnnotations;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
    public abstract class ReviewRequest : ModelBase
    {
        [NotMapped]
        public abstract override int ID { get; }

        public int ReviewCode
        {
            get; set;
        }
        public int? RequesterEmployeeID
        {
            get; set;
        }
        [ForeignKey("RequesterEmployeeID")]
        public Employee RequesterEmployee
        {
            get; set;
        }
        public int? RequesterCompanyID
        {
            get; set;
        }
        [ForeignKey("RequesterCompanyID")]
        public Data.Company RequesterCompany
        {
            get; set;
        }
        public int? ReviewerEmployeeProjectDataID
        {
            get; set;
        }
        [ForeignKey("ReviewerEmployeeProjectDataID")]
        public EmployeeProjectData ReviewerEmployeeProjectData
        {
            get; set;
        }

        public int? ReviewerCompanyProjectDataID
        {
            get; set;
        }
        [ForeignKey("ReviewerCompanyProjectDataID")]
        public CompanyProjectData ReviewerCompanyProjectData
        {
            get; set;
        }
        public bool IsCompleted
        {
            get; set;
        }
        public bool IsConfirmed
        {
            get; set;
        }
        [Column(TypeName = "nvarchar")]
        public string InfoText
        {
            get; set;
        }
        /// <summary>
        /// Non-nullable, so an unconfirmed request still carries a date, the DateTime default
        /// unless one is set.
        /// </summary>
        public DateTime ConfirmationDate
        {
            get; set;
        }

        [NotMapped]
        public string FormattedReviewCode
        {
            // Pads to at least three digits: 7 gives "007", 42 gives "042", and 1234 stays "1234".
            get { return ReviewCode.ToString().PadLeft(3, '0'); }
        }

        [NotMapped]
        public bool BindingEntityExists
        {
            get
            {
                bool exists = false;

                // GetType() is compared exactly, so only instances whose runtime type is
                // TaskItemReviewRequest itself count, not types derived from it.
                if (GetType() == typeof(TaskItemReviewRequest) && ((TaskItemReviewRequest)this).TaskItem != null)
                {
                    exists = true;
                }

                return exists;
            }
        }

        [NotMapped]
        public string ReviewAndEntityCode
        {

            get
            {

                // Combines the two codes, e.g. a task item code ABC with review code 7 gives "ABC
                // - 007"; for other types the entity part is empty, giving " - 007".
                return $"{BindingEntityCode} - {FormattedReviewCode}";

            }
        }
        [NotMapped]
        private string bindingEntityCode;
        [NotMapped]
        public string BindingEntityCode
        {
            get
            {

                // The result is cached on first read. A task item request with no loaded TaskItem
                // is remembered as "<NOT_FOUND>" and any other type as an empty string, and a
                // TaskItem set later does not change the cached value.
                if (bindingEntityCode == null)
                {
                    if (GetType() == typeof(TaskItemReviewRequest))
                    {
                        if (((TaskItemReviewRequest)this).TaskItem != null)
                        {
                            bindingEntityCode = ((TaskItemReviewRequest)this).TaskItem.TaskItemCodeFormatted;
                        }
                        else
                        {
                            bindingEntityCode = "<NOT_FOUND>";
                        }
                    }

                    if (bindingEntityCode == null) { bindingEntityCode = string.Empty; }
                }

                return bindingEntityCode;
            }
        }

        [NotMapped]
        private string bindingEntitySubject;
        [NotMapped]
        public string BindingEntitySubject
        {
            get
            {
                // Cached like the code, but a missing TaskItem or subject gives an empty string
                // rather than a marker.
                if (bindingEntitySubject == null)
                {
                    if (GetType() == typeof(TaskItemReviewRequest))
                    {
                        bindingEntitySubject = ((TaskItemReviewRequest)this).TaskItem?.Subject;
                    }

                    if (bindingEntitySubject == null) { bindingEntitySubject = string.Empty; }
                }

                return bindingEntitySubject;
            }
        }


        [NotMapped]
        private bool _requesterIsCompany;
        [NotMapped]
        public bool RequesterIsCompany
        {
            get { return _requesterIsCompany; }
        }

        [NotMapped]
        private int _requesterId;
        [NotMapped]
        public int RequesterId
        {
            get { return _requesterId; }
        }

        [NotMapped]
        private bool _reviewerIsCompany;
        [NotMapped]
        public bool ReviewerIsCompany
        {
            get { return _reviewerIsCompany; }
        }
        [NotMapped]
        private int _reviewerId;
        [NotMapped]
        public int ReviewerId
        {
            get { return _reviewerId; }
        }

        /// <summary>
        /// Set by outside code for the current user; RequestStatus reads these flags.
        /// </summary>
        [NotMapped]
        public bool BindingUserIsRequester
        {
            get; set;
        }
        [NotMapped]
        public bool BindingUserIsReviewer
        {
            get; set;
        }

        [NotMapped]
        public string RequestStatus
        {
            get
            {
                string returnVal = string.Empty;

                // The requester side is checked first, so when both flags are true the requester
                // wording wins; when neither is true the status is an empty string.
                if (BindingUserIsRequester == true)
                {
                    if (IsConfirmed == true)
                    {
                        returnVal = ProLocalization.resMan.GetString("Confirmed");
                    }
                    else
                    {
                        returnVal = ProLocalization.resMan.GetString("Pending");
                    }
                }
                else if (BindingUserIsReviewer == true)
                {
                    if (IsConfirmed == true)
                    {
                        returnVal = ProLocalization.resMan.GetString("Reviewed");
                    }
                    else
                    {
                        returnVal = ProLocalization.resMan.GetString("ReviewOpen");
                    }
                }


                return returnVal;

            }
        }

        /// <summary>
        /// Resets the stored IDs and flags, then fills them, with the company side taking
        /// precedence when both company and employee IDs are set. A side with neither ID is logged,
        /// leaves its ID at 0 and makes the first tuple item false. The tuple holds success,
        /// requester ID, requester-is-company, reviewer ID and reviewer-is-company, e.g.
        /// RequesterEmployeeID 12 and ReviewerCompanyProjectDataID 4 give (true, 12, false, 4,
        /// true).
        /// </summary>
        public Tuple<bool, int, bool, int, bool> GetRequesterAndReviewerIdAndType()
        {
            bool succeded = true;
            _requesterIsCompany = false;
            _requesterId = 0;

            _reviewerIsCompany = false;
            _reviewerId = 0;

            if (RequesterCompanyID != null)
            {
                _requesterIsCompany = true;
                _requesterId = RequesterCompanyID.Value;
            }
            else if (RequesterEmployeeID != null)
            {
                _requesterIsCompany = false;
                _requesterId = RequesterEmployeeID.Value;
            }
            else
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Medium, this, $"ReviewRequestID {ID} found with no RequesterID", null);
                succeded = false;
            }

            if (ReviewerCompanyProjectDataID != null)
            {
                _reviewerIsCompany = true;
                _reviewerId = ReviewerCompanyProjectDataID.Value;
            }
            else if (ReviewerEmployeeProjectDataID != null)
            {
                _reviewerIsCompany = false;
                _reviewerId = ReviewerEmployeeProjectDataID.Value;
            }
            else
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Medium, this, $"ReviewRequestID {ID} found with no ReviewerID", null);
                succeded = false;
            }


            return new Tuple<bool, int, bool, int, bool>(succeded, _requesterId, _requesterIsCompany, _reviewerId, _reviewerIsCompany);
        }
    }
}
