/*
 * Groups and sorts result terms for selection. Each term goes under a heading built from its
 * result group, its limb and whether the current jump type is a jump test. A static table fixes
 * the order of every heading the listed groups can produce. CompareGroup sorts headings by that
 * table, while CompareItem sorts terms by name. UpdateResultTerms stores the jump type before
 * passing the source to the base class, so headings that ItemToGroup builds afterwards use the new
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.WPFLibrary {

    public class ResultTermSelectViewModel : GroupSelectViewModel<ResultTerm, string> {

        private static Dictionary<string, int> SourceHeadingOrder { get; }

        public static int FindHeadingOrder(string groupHeading) {
            // Headings missing from the table yield the -1 fallback, which sorts them ahead of
            // every known heading, since table numbers start at 0.
            return SourceHeadingOrder.FindValue(groupHeading, -1);
        }

        public JumpType JumpType {
            get => _jumpType;
            private set => SetProperty(ref _jumpType, value);
        }

        private JumpType _jumpType;

        static ResultTermSelectViewModel() {

            SourceHeadingOrder = new Dictionary<string, int>();

            const ResultLimb limbLeft = ResultLimb.Left;
            const ResultLimb limbRight = ResultLimb.Right;
            const ResultLimb limbCombined = ResultLimb.Both;
            const ResultLimb limbInvalid = ResultLimb.None;

            ResultGroup[] sampleGroups = new ResultGroup[] {
                ResultGroup.GENERAL,
                ResultGroup.TAKEOFF,
                ResultGroup.REBOUND,
                ResultGroup.LANDING,
                ResultGroup.BALANCE,
                ResultGroup.FUNCTIONAL,
                ResultGroup.BEST_HOP,
                ResultGroup.BEST_N_HOPS,
                ResultGroup.FATIGUE,
                ResultGroup.EIS_PHASES,
                ResultGroup.EIS_VARIABLES,
                ResultGroup.NONE,
            };

            ResultLimb[] limbTypes = new ResultLimb[] { limbInvalid, limbCombined, limbLeft, limbRight };
            bool[] dualJumpState = new bool[] { false, true };

            // Numbers follow loop order: limb outermost (None, Both, Left, Right), then group,
            // then the jump-test flag, so all None-limb headings come first. A heading produced
            // again by a later combination keeps its first number.
            int headingNumber = 0;

            foreach (var limb in limbTypes) {

                foreach (var group in sampleGroups) {

                    foreach (var enabled in dualJumpState) {

                        var heading = group.HeadingString(limb, enabled);
                        
                        // prevent duplicate entries - so we only add each unique heading once
                        if (SourceHeadingOrder.FindValue(heading, -1) == -1) {
                            SourceHeadingOrder[heading] = headingNumber++;
                        }
                    }
                }
            }
        }

        public ResultTermSelectViewModel(bool isGrouped = true, bool hasCommands = false) : base (null, null, isGrouped, null, hasCommands) {
        }

        public void UpdateResultTerms(JumpType jumpType, IEnumerable<ResultTerm> source = null) {
            // A null jump type is stored as Unknown but loads no terms; the given source, possibly
            // null, is passed on unchanged.
            JumpType = jumpType ?? JumpType.Unknown;
            if ((jumpType != null) && (source == null)) {
                source = Results.GetAllResultTermsForJumpType(jumpType?.TypeId).OrderBy(r => r.ResultName);
            }
            UpdateItems(source); // Apply new source and refresh
        }

        public override int CompareGroup(string left, string right) {
            int lefti = FindHeadingOrder(left);
            int righti = FindHeadingOrder(right);
            // Example: headings numbered 3 and 7 give -1. Two unknown headings both map to -1 and
            // compare as equal.
            if (lefti != righti) {
                if (lefti < righti) {
                    return -1; // treat as -1 <=> left belongs before right
                }
                return 1; // treat as 1 <=> left belongs after right
            }
            return 0; // treat as 0 <=> left and right belong in the same group
        }

        public override int CompareItem(ResultTerm left, ResultTerm right) {
            return String.Compare(left.ResultName, right.ResultName);
        }

        public override string ItemToGroup(ResultTerm item) {
            // Before any jump type is set, headings are built as if for a jump test.
            return item?.ResultDefinition.ResultGroup.HeadingString(item.ResultLimb, JumpType?.IsJumpTest ?? true);
        }

        public override bool FilterItem(ResultTerm item, string searchText) {
            // Only the name is lowercased, so searchText must already be lowercase to match
            // regardless of case.
            return item.ResultName.ToLower().Contains(searchText);
        }

    }
}
