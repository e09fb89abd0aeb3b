/*
 * Holds up to three optional timestamps for a record and derives the earliest and latest of those
 * that are set. Both getters go through the creation, modification and deletion dates in that
 * order. They take the first non-null value and replace it only with a strictly earlier or later
 * one. CompareToReferenceDate then checks the latest value against a reference.
 */
using System;

namespace Gartetix.GartetixX.Data
{
    public class DateChangeModel
    {
        public DateTime? CreationDate { get; set; }
        public DateTime? ModDate { get; set; }
        public DateTime? Deletiondate { get; set; }

        public DateTime? GetEarliestDate
        {
            get
            {
                DateTime? lEarliestDate = null;

                if (CreationDate != null)
                    lEarliestDate = CreationDate;

                // A null running value takes ModDate outright; otherwise ModDate replaces it only
                // if strictly earlier. For example, creation at t=5, no modification and deletion
                // at t=1 gives t=1.
                if ((lEarliestDate == null && ModDate != null)
                    || (lEarliestDate != null && ModDate != null && lEarliestDate.Value > ModDate.Value))
                    lEarliestDate = ModDate;

                if ((lEarliestDate == null && Deletiondate != null)
                    || (lEarliestDate != null && Deletiondate != null && lEarliestDate.Value > Deletiondate.Value))
                    lEarliestDate = Deletiondate;

                // Null only when all three dates are null.
                return lEarliestDate;
            }
        }

        public DateTime? GetLatestDate
        {
            get
            {
                DateTime? lLatestDate = null;

                if (CreationDate != null)
                    lLatestDate = CreationDate;

                // The same walk as GetEarliestDate with the comparison reversed; equal dates keep
                // the earlier field's value.
                if ((lLatestDate == null && ModDate != null)
                    || (lLatestDate != null && ModDate != null && lLatestDate.Value < ModDate.Value))
                    lLatestDate = ModDate;

                if ((lLatestDate == null && Deletiondate != null)
                    || (lLatestDate != null && Deletiondate != null && lLatestDate.Value < Deletiondate.Value))
                    lLatestDate = Deletiondate;

                return lLatestDate;
            }
        }

        public bool CompareToReferenceDate(DateTime? aReferenceDate)
        {
            bool lResult = false;
            DateTime? lLatestDate = GetLatestDate;

            // True when the latest date is strictly after the reference, or when there is no
            // reference but some date is set. It is false when all three dates are null, and a
            // latest date equal to the reference also gives false.
            if ((aReferenceDate != null && lLatestDate != null && lLatestDate.Value > aReferenceDate.Value) ||
                aReferenceDate == null && lLatestDate != null)
                lResult = true;

            return lResult;
        }
    }
}
