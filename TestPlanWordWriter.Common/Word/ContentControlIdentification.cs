/*
 * Builds and reads the tag strings stored on document content controls, so a control can be
 * recognised as belonging to a test plan and can carry result options. The static BuildTag methods
 * write "TPDW#<planId>" or "TPDW#<planId>#<option>[#<build>]". The constructor reverses this: it
 * first sets defaults, then checks the prefix, and only when the prefix matches does it parse the
 * tokens into PlanIdFromControlTag, ResultsSettings and ControlType. A tag with a recognised
 * prefix but a bad layout makes the constructor throw rather than return a half-filled object.
 */
using System;

namespace TestPlanWordWriter.Common.Word
{
    public class ContentControlIdentification
    {
        /// <summary>
        /// Only matched when reading. Both BuildTag overloads always write the V2 prefix.
        /// </summary>
        private const string TEST_PLAN_DOCWRITER_PREFIX_V1 = "TestPlanDocWriter";
        private const string TEST_PLAN_DOCWRITER_PREFIX_V2 = "TPDW";
        private const string TEST_PLAN_TOKEN_SEPARATOR    = "#";

        public ContentControlIdentification(string tag)
        {
            // These defaults stay in effect for tags that carry only a plan id and for tags that
            // are not test controls.
            ResultsSettings = new TestResultsSettings();
            ResultsSettings.Options = TestResultsOptions.None;
            ResultsSettings.SpecificBuildNumber = null;
            ControlType = TestControlType.TestPlanControl;

            if (tag != null && TagPrefixIsTestControl(tag))
            {
                IsTestPlanControl = true;
                ParseTag(tag);
            }
            else
            {
                IsTestPlanControl = false;
            }
        }

        public bool IsTestPlanControl { get; private set; }

        public int PlanIdFromControlTag { get; private set; }

        public TestResultsSettings ResultsSettings { get; private set; }

        public string SpecificBuildNumber { get; private set; }

        public TestControlType ControlType { get; private set; }
        
        /// <summary>
        /// For example, a plan id of 42 gives "TPDW#42". Parsing that tag leaves Options at None
        /// and ControlType at TestPlanControl.
        /// </summary>
        public static string BuildTag(int testPlanId)
        {
            return String.Format("{0}{1}{2}", ContentControlIdentification.TEST_PLAN_DOCWRITER_PREFIX_V2, 
                                              ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR, 
                                              testPlanId.ToString());
        }

        public static string BuildTag(int testPlanId, TestResultsSettings settings)
        {
            // The build number is appended only for the Build option. For example, plan 42 with
            // Build and build "B1" gives "TPDW#42#Build#B1", while any other option gives
            // something like "TPDW#42#None".
            if ( settings.Options == TestResultsOptions.Build )
            {
                return String.Format("{0}{1}{2}{3}{4}{5}{6}",  ContentControlIdentification.TEST_PLAN_DOCWRITER_PREFIX_V2, 
                                                               ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR,
                                                               testPlanId.ToString(), 
                                                               ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR,
                                                               settings.Options.ToString(),
                                                               ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR,
                                                               settings.SpecificBuildNumber);
            }
            else
            {
                return String.Format("{0}{1}{2}{3}{4}", ContentControlIdentification.TEST_PLAN_DOCWRITER_PREFIX_V2, 
                                                        ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR, 
                                                        testPlanId.ToString(), 
                                                        ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR,
                                                        settings.Options.ToString());
            }
        }

        private bool TagPrefixIsTestControl(string tag)
        {
            // Any tag that merely starts with either prefix counts as a test control, so ParseTag
            // is what finally accepts or rejects its layout.
            if ( tag.StartsWith(ContentControlIdentification.TEST_PLAN_DOCWRITER_PREFIX_V1)
                 || tag.StartsWith(ContentControlIdentification.TEST_PLAN_DOCWRITER_PREFIX_V2)) {
                return true;
            }
            return false;
        }

        private void ParseTag(String tag)
        {
            if (tag == null)
                throw new ApplicationException("Null value in tag is not allowed");

            // Splitting "TPDW#42#Build#B1" on '#' gives ["TPDW", "42", "Build", "B1"]. Only 2 to 4
            // tokens are accepted, and the prefix token itself is not checked again.
            string[] tokens = tag.Split(ContentControlIdentification.TEST_PLAN_TOKEN_SEPARATOR.ToCharArray());
            if ( tokens.Length == 2 || tokens.Length == 3 || tokens.Length == 4 ) {
                // int.Parse throws FormatException when the second token is not a number, for
                // example in "TPDW#abc".
                PlanIdFromControlTag = int.Parse(tokens[1]);
                if ( tokens.Length > 2 )
                {
                    TestResultsOptions tempResultsOption;
                    // The option name must match an enum member name as spelled, since this
                    // overload is case-sensitive. A numeric string is also accepted by
                    // Enum.TryParse.
                    if (Enum.TryParse<TestResultsOptions>(tokens[2], out tempResultsOption))
                    {
                        ResultsSettings.Options = tempResultsOption;

                        // Every option except None turns the control into a results control.
                        if ( tempResultsOption != TestResultsOptions.None)
                        {
                            ControlType = TestControlType.TestResultsControl;
                        }

                        if ( tempResultsOption == TestResultsOptions.Build )
                        {
                            // Build needs a fourth, non-empty token as the build number. Other
                            // options ignore any fourth token.
                            if ( tokens.Length == 4 )
                            {
                                if ( !string.IsNullOrEmpty(tokens[3]) )
                                {
                                    ResultsSettings.SpecificBuildNumber = tokens[3];
                                }
                                else
                                {
                                    throw new ApplicationException(string.Format("Bad format in tag, parsing ResultsOptions there is no SpecificBuildNumber. Tag content={0}", tag));
                                }
                            }
                            else
                            {
                                throw new ApplicationException(string.Format("Bad format in tag, parsing ResultsOptions there is no SpecificBuildNumber. Tag content={0}", tag));
                            }
                        }
                    }
                    else
                    {
                        throw new ApplicationException(string.Format("Bad format in tag, parsing ResultsOptions. Tag content={0}", tag));
                    }
                }
            }
            else
            {
                throw new ApplicationException(string.Format("Bad format in tag. Tag content={0}", tag));
            }
        }
    }
}
