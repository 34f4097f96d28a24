/*
 * Defines the JSON shapes for creating a recruiting candidate. RecruitingSolHelper flattens a
 * RecruitingItem through reflection into the objKeys map of a RecruitingRequisition, serializes
 * that with template and sordMetadata as keys, and reads back code and data.objId. The lower-case
 * property names here are the JSON key names, so renaming them changes the request and response
 * formats.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class RecruitingItem
    {
        public string CandidateNo { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Gender { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// Flattened with ToString, so the value carries the current culture's date and time
        /// format.
        /// </summary>
        public DateTime? BirthDay { get; set; }
        public string Phase { get; set; }
        public string Status { get; set; }
        public string Source { get; set; }

        public string PrivateEmail { get; set; }

        public string JobTitle { get; set; }
        
        /// <summary>
        /// Flattens to the key "RECRUITING_CANDIDATE_SALARY_EXPECTED"; the underscore is kept and
        /// the name is upper-cased.
        /// </summary>
        public string Salary_Expected { get; set; }
    }

    public class RecruitingRequisitionTemplate
    {
        /// <summary>
        /// Sent as "Default" unless the caller sets another template name.
        /// </summary>
        public string name { get; set; } = "Default";
    }

    public class RecruitingCandidateResult
    {
        public string code { get; set; }
        public ResultData data { get; set; }
    }

    public class ResultData
    {
        public string objId { get; set; }
    }

    public class RecruitingRequisitionMetadata
    {
        public Dictionary<string, string> mapKeys { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> objKeys { get; set; } = new Dictionary<string, string>();
    }

    public class RecruitingRequisition
    {
        public RecruitingRequisitionTemplate template { get; set; } = new RecruitingRequisitionTemplate();
        public RecruitingRequisitionMetadata sordMetadata { get; set; } = new RecruitingRequisitionMetadata();
    }
}
