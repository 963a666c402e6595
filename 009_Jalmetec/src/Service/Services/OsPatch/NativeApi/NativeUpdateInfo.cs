/*
 * Holds one update's identity, KB and URL lists, classification, install state and discovery time,
 * serialised by Newtonsoft with enums written as names. Copies are made by a shallow clone,
 * optionally followed by an edit on the copy. The nested comparer decides equality by comparing
 * every property, with arrays compared element by element in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalmetec.Service.Services.Api.WebModels.WindowsPatchModels;
using Jalmetec.Service.Services.OsPatch.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Jalmetec.Service.Services.OsPatch.NativeApi
{

    public class NativeUpdateInfo
    {
        /// <summary>
        /// Wraps the raw id string in an UpdateId; every other property starts at its default,
        /// except KBs and Urls, which start as empty arrays rather than null.
        /// </summary>
        public NativeUpdateInfo(string id)
        {
            UpdateId = new UpdateId(id);
        }

        public UpdateId UpdateId { get; set; }

        public string[] KBs { get; set; } = Array.Empty<string>();

        public string[] Urls { get; set; } = Array.Empty<string>();

        public string Title { get; set; }

        public string Description { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public OsPatchSeverity Severity { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public OsPatchCategory Category { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public RebootBehavior RebootBehavior { get; set; }

        public bool IsMandatory { get; set; }

        public bool IsHidden { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public NativeUpdateStatus Status { get; set; }

        public string WindowsPatchPolicyId { get; set; }

        public bool IsInstalled { get; set; }

        public DateTime? InstallDate { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public InstalledByType? InstalledByType { get; set; }

        public string InstalledById { get; set; }

        public DateTime? DateFoundUtc { get; set; }

        public bool IsPendingReboot { get; set; }

        /// <summary>
        /// MemberwiseClone copies shallowly, so the clone shares the KBs and Urls arrays with the
        /// original: reassigning a property on either side is independent, but changing an array
        /// element shows in both.
        /// </summary>
        public NativeUpdateInfo Clone()
        {
            return (NativeUpdateInfo)MemberwiseClone();
        }

        /// <summary>
        /// Builds a modified copy by passing the clone to the action and returning it. For example,
        /// info.With(u =&gt; u.IsInstalled = true) yields a copy with IsInstalled true, while info
        /// keeps its own value for any property the action reassigns.
        /// </summary>
        public NativeUpdateInfo With(Action<NativeUpdateInfo> update)
        {
            NativeUpdateInfo status = (NativeUpdateInfo)MemberwiseClone();
            update(status);
            return status;
        }

        /// <summary>
        /// Shared comparer for value-style comparison; NativeUpdateInfo instances themselves keep
        /// reference equality, because the class overrides neither Equals nor GetHashCode.
        /// </summary>
        public static readonly IEqualityComparer<NativeUpdateInfo> EqualityComparer = new NativeUpdateInfoEqualityComparer();

        private sealed class NativeUpdateInfoEqualityComparer : IEqualityComparer<NativeUpdateInfo>
        {
            public bool Equals(NativeUpdateInfo x, NativeUpdateInfo y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // The exact runtime types must match, so a subclass instance never equals a base
                // instance even when their properties are identical.
                if (x.GetType() != y.GetType()) return false;
                // KBs and Urls use SequenceEqual, so order matters: ["A","B"] and ["B","A"]
                // differ. Strings compare ordinally, and nullable dates are equal when both are
                // null or hold the same value.
                return x.UpdateId.Equals(y.UpdateId) && x.KBs.SequenceEqual(y.KBs) && x.Urls.SequenceEqual(y.Urls) && x.Title == y.Title && x.Description == y.Description && x.Severity == y.Severity && x.Category == y.Category && x.RebootBehavior == y.RebootBehavior && x.IsPendingReboot == y.IsPendingReboot && x.IsMandatory == y.IsMandatory && x.IsHidden == y.IsHidden && x.Status == y.Status && x.WindowsPatchPolicyId == y.WindowsPatchPolicyId && x.IsInstalled == y.IsInstalled && x.InstallDate == y.InstallDate && x.InstalledByType == y.InstalledByType && x.InstalledById == y.InstalledById && x.DateFoundUtc == y.DateFoundUtc;
            }

            [Obsolete("GetHashCode is not reliable since all properties are mutable so far")]
            public int GetHashCode(NativeUpdateInfo obj)
            {
                // unchecked lets the multiply-by-397-then-XOR folding wrap on overflow instead of
                // throwing; each step mixes one more property into the running value.
                unchecked
                {
                    int hashCode = obj.UpdateId.GetHashCode();
                    // StructuralEqualityComparer hashes array contents rather than the array
                    // reference, matching the element-wise SequenceEqual in Equals.
                    hashCode = (hashCode * 397) ^ StructuralComparisons.StructuralEqualityComparer.GetHashCode(obj.KBs);
                    hashCode = (hashCode * 397) ^ StructuralComparisons.StructuralEqualityComparer.GetHashCode(obj.Urls);
                    hashCode = (hashCode * 397) ^ (obj.Title != null ? obj.Title.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (obj.Description != null ? obj.Description.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (int)obj.Severity;
                    hashCode = (hashCode * 397) ^ (int)obj.Category;
                    hashCode = (hashCode * 397) ^ (int)obj.RebootBehavior;
                    hashCode = (hashCode * 397) ^ obj.IsPendingReboot.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.IsMandatory.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.IsHidden.GetHashCode();
                    hashCode = (hashCode * 397) ^ (int)obj.Status;
                    hashCode = (hashCode * 397) ^ (obj.WindowsPatchPolicyId != null ? obj.WindowsPatchPolicyId.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ obj.IsInstalled.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.InstallDate.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.InstalledByType.GetHashCode();
                    hashCode = (hashCode * 397) ^ (obj.InstalledById != null ? obj.InstalledById.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ obj.DateFoundUtc.GetHashCode();
                    return hashCode;
                }
            }
        }

    }
}
