/*
 * Holds one audit record as both a Realm-persisted object and a JSON payload, and derives question
 * visibility, option marks and answered flags from the answers it already stores.
 * ConstructConditionalQuestions works on the "Questions" section, a two-level tree of categories
 * and questions. ConstructBusinessProfileConditional works on the flat DataFields list of the
 * "BusinessProfile" section. Both take the same steps per question: show it when it has no parent
 * options, otherwise record its index on each parent option; then reveal dependents of its
 * selected answer and mark that option; then set IsAnswered from the selected option's
 * requirements. Every change to persisted state goes through RealmManager.Update, one call per
 * assignment or list append.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Realms;
using System.ComponentModel.DataAnnotations;

namespace AlteRix
{
    /// <summary>
    /// Preserve with AllMembers keeps every member from being stripped by the linker. OptIn
    /// serialization means only members marked JsonProperty reach JSON; members without it, such as
    /// DetailLastUpdated, LastDownloadedTime and the computed counts, are neither written nor read
    /// by Newtonsoft.Json.
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditModel : RealmObject, RecordDetailModel
    {
        [Realms.Preserve]
        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public string Id { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public bool RecordEditable { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public string Title { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public string LastUpdatedDateTime { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public string MobileUpdatedDateTime { get; set; }

        [Realms.Preserve]
        [JsonProperty]
        public StateModel State { get; set; }


        /// <summary>
        /// The list properties are getter-only because Realm supplies the list instances on a
        /// managed object, so they can be filled but not replaced.
        /// </summary>
        [Realms.Preserve]
        [JsonProperty]
        public IList<Transition> Transitions { get; }

        /// <summary>
        /// Both Construct methods search this list by SectionID. The "Questions" entry is read
        /// through its nested Sections and their Elements, the "BusinessProfile" entry through its
        /// DataFields.
        /// </summary>
        [Realms.Preserve]
        [JsonProperty]
        public IList<UnifiedAuditSections> Sections { get; }

        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditActionSubtypes> ActionSubtypes { get; }

        /// <summary>
        /// FindingSubtypes reuses the AuditActionSubtypes element type, and DocumentAttachment,
        /// TextReferences and MediaAttachment all share AuditDetailAttachments, so only the
        /// property tells these lists apart.
        /// </summary>
        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditActionSubtypes> FindingSubtypes { get; }

        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditSystemReferences> SystemReferences { get; }

        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditDetailAttachments> TextReferences { get; }

        [Realms.Preserve]
        [JsonProperty]
        public IList<AuditDetailAttachments> MediaAttachment { get; }

        public int  MediaAttachmentCount { get 
            {
                return 0;
            } 
        }
        public int SystemReferencesCount { get 
            {
                return 0;
            }
        }
        public int ActionsCount { get 
            {
                return 0;
            }
        }
        public int FindingsCount {get 
            {
                return 0;
            }
        }
        public int? GetEStatus
        {
            get
            {
                return 0;
            }
        }
        public int DocumentsCount
        {
            get
            {
                return 0;
            }
        }
        public int TextReferencesCount
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Not marked JsonProperty, so opt-in serialization leaves it out of JSON; the same holds
        /// for LastDownloadedTime.
        /// </summary>
        [Realms.Preserve]
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        [Realms.Preserve]
        public string LastDownloadedTime { get; set; }

        public string GetStatus()
        {
            try
            {
                return "";
            }
            catch (Exception)
            {
                throw new ArgumentException("Parameter cannot be null", "original");
            }
        }

        /// <summary>
        /// Links conditional questions to the options that reveal them and refreshes visibility,
        /// option marks and IsAnswered for the "Questions" section. Nothing clears the index lists
        /// first, so a second run appends each pair again. ShowQuestion, IsDefault and IsChecked
        /// are only ever set to true here, never reset.
        /// </summary>
        public void ConstructConditionalQuestions()
        {
            // ToList is needed because Find is a List<T> method and Sections is an IList. Only the
            // first section with this ID is used, and when none exists the method does nothing.
            var parentSection = Sections.ToList().Find(x => x.SectionID == "Questions");

            if (parentSection != null)
            {
                // Each category is paired with its position in parentSection.Sections. That
                // position, together with the question's position inside its own category, is what
                // gets stored on parent options, so reordering either list makes stored indexes
                // point elsewhere.
                var enumParentCategoroies = parentSection.Sections.Select((parentCategory, i) => new { i, parentCategory });

                foreach (var outerCategory in enumParentCategoroies)
                {
                    var enumParentQuestions = outerCategory.parentCategory.Elements.Select((parentQuestion, i) => new { i, parentQuestion });

                    foreach (var outerQuestion in enumParentQuestions)
                    {
                        // A question with a null or empty ParentElementOption_Ids list depends on
                        // nothing and is always shown.
                        if (outerQuestion.parentQuestion.ParentElementOption_Ids == null || outerQuestion.parentQuestion.ParentElementOption_Ids.Count == 0)
                        {
                            RealmManager.Update(() =>
                            {
                                outerQuestion.parentQuestion.ShowQuestion = true;
                            });
                        }
                        else
                        {
                            // For each option this question depends on, every option of every
                            // question in the section is scanned. One dependency id can therefore
                            // register on several options if their InternalId values coincide.
                            foreach (var pOptionId in outerQuestion.parentQuestion.ParentElementOption_Ids)
                            {
                                foreach (var parentCategory in parentSection.Sections.Select((Value, i) => new { i, Value }))
                                {
                                    foreach (var parentQuestion in parentCategory.Value.Elements.Select((Value, i) => new { i, Value }))
                                    {
                                        foreach (var option in parentQuestion.Value.Options)
                                        {
                                            if (option.InternalId == pOptionId)
                                            {
                                                // ChildCategoryIndex and ChildQuestionIndex are
                                                // appended together so their positions line up:
                                                // entry k of both lists locates one dependent
                                                // question. Example: the third question of the
                                                // second category depending on this option adds 1
                                                // and 2.
                                                RealmManager.Update(() => { option.ChildCategoryIndex.Add(outerCategory.i); });
                                                RealmManager.Update(() => { option.ChildQuestionIndex.Add(outerQuestion.i); });

                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Questions whose Options is null or empty skip this block, since Count >
                        // 0 on a null list evaluates to false.
                        if (outerQuestion.parentQuestion.Options?.Count > 0)
                        {
                            // Value holds the selected answers. Each selected Id is matched
                            // against the ParentElementOption_Ids of every question in the section
                            // to reveal that question's dependents.
                            foreach (var selOpt in outerQuestion.parentQuestion.Value)
                            {
                                foreach (var matchCategory in parentSection.Sections.Select((Value, i) => new { i, Value }))
                                    foreach (var matchQuestion in matchCategory.Value.Elements.Select((Value, i) => new { i, Value }))
                                    {
                                        // Example: if the selected Id is 10 and some question
                                        // lists 10 among its parent option ids, that question is
                                        // shown, and this question's option with InternalId 10 is
                                        // marked.
                                        foreach (var pOptionId in matchQuestion.Value.ParentElementOption_Ids)
                                        {
                                            if (pOptionId == selOpt.Id)
                                            {
                                                RealmManager.Update(() =>
                                                {
                                                    matchQuestion.Value.ShowQuestion = true;
                                                });

                                                // Marking here happens only when a dependent
                                                // question exists. The ForEach below marks selected
                                                // options whether or not anything depends on them.
                                                foreach (var option in outerQuestion.parentQuestion.Options)
                                                {
                                                    if (option.InternalId == selOpt.Id)
                                                    {

                                                        // Single Response options record selection through
                                                        // IsDefault; all other question types use IsChecked.
                                                        if (outerQuestion.parentQuestion.QuestionType == "Single Response")
                                                        {
                                                            RealmManager.Update(() =>
                                                            {
                                                                option.IsDefault = true;
                                                            });
                                                        }
                                                        else
                                                        {
                                                            RealmManager.Update(() =>
                                                            {
                                                                option.IsChecked = true;
                                                            });

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                            }

                            // ForEach runs over the copy made by ToList. Each selected option
                            // overwrites IsAnswered, so with several selected options the last one
                            // in Options order decides. Unselected options leave IsAnswered
                            // untouched.
                            outerQuestion.parentQuestion.Options.ToList().ForEach(z =>
                            {
                                // An option counts as selected when its InternalId appears as an
                                // Id in Value.
                                bool isOptionChecked = outerQuestion.parentQuestion.Value.Any(w => w.Id == z.InternalId);
                                if (isOptionChecked)
                                {
                                    if (outerQuestion.parentQuestion.QuestionType == "Single Response")
                                    {
                                        RealmManager.Update(() =>
                                        {
                                            z.IsDefault = true;
                                        });

                                        // With no requirement, the selection alone answers the
                                        // question. When both comments and attachments are
                                        // required, only the comments check applies, because the
                                        // attachments branch is an else-if.
                                        if (!z.CommentsRequired && !z.AttachmentsRequired)
                                        {
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                        }
                                        else
                                        {
                                            if (z.CommentsRequired)
                                            {
                                                if (!string.IsNullOrEmpty(outerQuestion.parentQuestion.Comments))
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                                else
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                            }
                                            else if (z.AttachmentsRequired)
                                            {
                                                // Attachments?.Count > 0 treats a null Attachments
                                                // list as zero attachments.
                                                if (outerQuestion.parentQuestion.Attachments?.Count > 0)
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                                else
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                            }
                                        }
                                    }
                                    else if (outerQuestion.parentQuestion.QuestionType == "Multiple Choice")
                                    {
                                        // Multiple Choice follows the Single Response rules but
                                        // marks the option with IsChecked instead of IsDefault.
                                        RealmManager.Update(() =>
                                        {
                                            z.IsChecked = true;
                                        });

                                        if (!z.CommentsRequired && !z.AttachmentsRequired)
                                        {
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                        }
                                        else
                                        {
                                            if (z.CommentsRequired)
                                            {
                                                if (!string.IsNullOrEmpty(outerQuestion.parentQuestion.Comments))
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                                else
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                            }
                                            else if (z.AttachmentsRequired)
                                            {
                                                if (outerQuestion.parentQuestion.Attachments?.Count > 0)
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                                else
                                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any other question type with a selected option counts as
                                        // answered without requirement checks.
                                        RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                    }
                                }
                            });
                        }

                        // Free Text answers live in Comments. A null or empty string leaves
                        // IsAnswered as it was, since this step only ever sets it to true.
                        if (outerQuestion.parentQuestion.QuestionType == "Free Text" && outerQuestion.parentQuestion.Comments?.Length > 0)
                        {
                            RealmManager.Update(() => { outerQuestion.parentQuestion.IsAnswered = true; });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same visibility, marking and answered rules to the flat DataFields list of
        /// the "BusinessProfile" section. Here dependencies are resolved through each field's
        /// ParentElement_Id and options are matched by Id. The selected answer is the single
        /// Value.ValueInt rather than a list. Only ChildQuestionIndex is filled, with positions in
        /// DataFields, and nothing is cleared first, so repeated runs append indexes again.
        /// </summary>
        public void ConstructBusinessProfileConditional()
        {
            var parentSection = Sections.ToList().Find(x => x.SectionID == "BusinessProfile");
            if (parentSection != null)
            {
                // The index paired with each field is its position in DataFields, which is what
                // parent options store in ChildQuestionIndex.
                var enumParentQ1 = parentSection.DataFields.Select((parentQuestion, i) => new { i, parentQuestion });
                foreach (var outerQuestion in enumParentQ1)
                {
                    if (outerQuestion.parentQuestion.ParentElementOption_Ids == null || outerQuestion.parentQuestion.ParentElementOption_Ids.Count == 0)
                    {
                        RealmManager.Update(() =>
                        {
                            outerQuestion.parentQuestion.ShowQuestion = true;
                        });
                    }
                    else
                    {
                        // Only fields whose DataFieldId equals this field's ParentElement_Id are
                        // searched for the parent option. In the Questions section, by contrast,
                        // every question is scanned.
                        foreach (var pOptionId in outerQuestion.parentQuestion.ParentElementOption_Ids)
                        {
                            var parentDataFieldId = outerQuestion.parentQuestion.ParentElement_Id;
                            foreach (var parentQuestion in parentSection.DataFields)
                            {
                                if (parentQuestion.DataFieldId == parentDataFieldId)
                                {
                                    foreach (var option in parentQuestion.Options)
                                    {
                                        if (option.Id == pOptionId)
                                        {
                                            RealmManager.Update(() =>
                                            {
                                                option.ChildQuestionIndex.Add(outerQuestion.i);
                                            });
                                            // break leaves the option loop after the first option
                                            // with a matching Id, so each parent field records
                                            // this field at most once per dependency id. Other
                                            // fields sharing the DataFieldId are still scanned.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Fields with a null or empty Options list skip selection handling.
                    if (outerQuestion.parentQuestion.Options?.Count > 0)
                    {
                        var enumParentQ = parentSection.DataFields.Select((parentQuestion, i) => new { i, parentQuestion });
                        foreach (var matchQuestion in enumParentQ)
                        {
                            // Matching here uses the option id alone. Any field that lists the
                            // selected ValueInt among its parent option ids is shown, without
                            // checking its ParentElement_Id.
                            foreach (var pOptionId in matchQuestion.parentQuestion.ParentElementOption_Ids)
                            {
                                // Value is checked for null before ValueInt is read, so an
                                // unanswered field reveals nothing. Example: ValueInt 7 shows
                                // every field whose parent option ids contain 7.
                                if (outerQuestion.parentQuestion.Value != null && pOptionId == outerQuestion.parentQuestion.Value.ValueInt)
                                {
                                    RealmManager.Update(() =>
                                    {
                                        matchQuestion.parentQuestion.ShowQuestion = true;
                                    });
                                    foreach (var option in outerQuestion.parentQuestion.Options)
                                    {
                                        if (option.Id == outerQuestion.parentQuestion.Value.ValueInt)
                                        {
                                            // Only these four field types get IsDefault set on
                                            // this path. The ForEach below sets IsDefault on the
                                            // selected option for every field type.
                                            if (outerQuestion.parentQuestion.FieldType == "Single Response" 
                                                || outerQuestion.parentQuestion.FieldType == "Consolidated"
                                                || outerQuestion.parentQuestion.FieldType == "OutsourceServices"
                                                || outerQuestion.parentQuestion.FieldType == "Certification")
                                            {
                                                RealmManager.Update(() =>
                                                {
                                                    option.IsDefault = true;
                                                });
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // The selected option is found by comparing its Id with Value.ValueInt. As
                        // above, ForEach runs over a copy made by ToList.
                        outerQuestion.parentQuestion.Options.ToList().ForEach(z =>
                        {
                            bool isOptionChecked = false;
                            if (outerQuestion.parentQuestion.Value?.ValueInt == z.Id)
                                isOptionChecked = true;

                            if (isOptionChecked)
                            {
                                RealmManager.Update(() =>
                                {
                                    z.IsDefault = true;
                                });

                                // ActionRequired options need extra input that depends on
                                // FieldType. Certification needs selected certifications,
                                // Consolidated needs a selected percentage of time, and
                                // OutsourceServices needs selected external companies. Single
                                // Response is answered by the selection itself, and other types
                                // are answered when Value is present. Without ActionRequired, the
                                // selection alone answers the field.
                                if (z.ActionRequired)
                                {
                                    if (outerQuestion.parentQuestion.FieldType == "Single Response")
                                    {
                                        RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                    }
                                    else if (outerQuestion.parentQuestion.FieldType == "Certification")
                                    {
                                        if (outerQuestion.parentQuestion.SelectedCertifications?.Count > 0)
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                        else
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                    }
                                    else if (outerQuestion.parentQuestion.FieldType == "Consolidated")
                                    {
                                        if (outerQuestion.parentQuestion.SelectedPercentageOfTime != null)
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                        else
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                    }
                                    else if (outerQuestion.parentQuestion.FieldType == "OutsourceServices")
                                    {
                                        if (outerQuestion.parentQuestion.SelectedExternalCompanies.Count > 0)
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                        else
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                    }
                                    else
                                    {
                                        if (outerQuestion.parentQuestion.Value == null)
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = false);
                                        else
                                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                    }
                                }
                                else
                                {
                                    RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                                }
                            }
                        });
                    }

                    // Free Text, Numeric and DataFieldDateTime fields count as answered once Value
                    // is set; a null Value leaves IsAnswered as it was.
                    if (outerQuestion.parentQuestion.FieldType == "Free Text" || outerQuestion.parentQuestion.FieldType == "Numeric" || outerQuestion.parentQuestion.FieldType == "DataFieldDateTime")
                    {
                        if (outerQuestion.parentQuestion.Value != null)
                        {
                            RealmManager.Update(() => outerQuestion.parentQuestion.IsAnswered = true);
                        }
                    }
                }
            }
        }
    }
}
