/*
 * Holds setting names for school reward points as compile-time constants built by string
 * concatenation. The global using makes this namespace visible in every file of the project.
 */
global using Zaltavan.School.Settings;

namespace Zaltavan.School.Settings;

public static class SchoolSettings
{
    private const string Prefix = "School";

    public static class RewardPoints
    {
        private const string Group = Prefix + ".RewardPoints";

        /// <summary>
        /// This resolves to "School.RewardPoints.Enabled". The private Prefix and Group only build
        /// names and are not visible outside the class.
        /// </summary>
        public const string Enabled = Group + ".Enabled";
        public const string EnabledForRegistration = Group + ".EnabledForRegistration";
        public const string PointsForRegistration = Group + ".PointsForRegistration";
        public const string RegistrationPointsValidity = Group + ".RegistrationPointsValidity";
        public const string ActivationDelay = Group + ".ActivationDelay";
        public const string ActivationDelayPeriodId = Group + ".ActivationDelayPeriodId";

        public static class Leave
        {
            private const string LeaveGroup = Group + ".Leave";

            /// <summary>
            /// Leave settings add one more level to the name, for example
            /// "School.RewardPoints.Leave.OverdueLeaveOneHourDefinition".
            /// </summary>
            public const string OverdueLeaveOneHourDefinition = LeaveGroup + ".OverdueLeaveOneHourDefinition";
            public const string OverdueLeaveDeductPoints_Hours = LeaveGroup + ".OverdueLeaveDeductPoints_Hours";
            public const string OverdueLeaveDeductPoints_Points = LeaveGroup + ".OverdueLeaveDeductPoints_Points";
            public const string OverdueLeaveDeductPoints_OverHours = LeaveGroup + ".OverdueLeaveDeductPoints_OverHours";
            public const string OverdueLeaveDeductPoints_AdditionalPoints = LeaveGroup + ".OverdueLeaveDeductPoints_AdditionalPoints";
        }
    }
}
