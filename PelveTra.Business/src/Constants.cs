namespace PelveTra.Utilities
{
    /// <summary>
    /// Codes, keys and lists shared by the managers, view models and views. It is a class, not a
    /// namespace, because callers import it with <c>using static PelveTra.Utilities.Constants</c>.
    /// </summary>
    public class Constants
    {
        #region Flags

        public const string Y = "Y";
        public const string N = "N";
        public const string NO = "NO";

        #endregion

        #region Product codes (compared with the upper-cased Policy.ProductCode)

        public const string A1 = "A1";
        public const string A2 = "A2";
        public const string I1 = "I1";
        public const string R = "R";
        public const string T1 = "T1";
        public const string U1 = "U1";
        public const string U2 = "U2";

        #endregion

        #region Status and type lists

        /// <summary>
        /// Upper-cased Policy.PolicyStatus values of policies that may set up an auto payment.
        /// </summary>
        public static readonly List<string> ACTIVE_STATUS_CODES = ["ACTIVE", "IN FORCE", "INFORCE", "PREMIUM PAYING"];

        /// <summary>
        /// Bank master payment types of an initial premium.
        /// </summary>
        public static readonly List<string> BANK_MASTER_INITIAL_PAYMENT_TYPES = ["IP", "INIT"];

        /// <summary>
        /// Bank master payment types of a one-time (manual) payment, listed as pending transactions.
        /// </summary>
        public static readonly List<string> BANK_MASTER_MANUAL_PAYMENT_TYPES = ["OTP", "OTLN"];

        /// <summary>
        /// Policy status codes of FAST policies that may take a loan.
        /// </summary>
        public static readonly List<string> FAST_LOAN_ELIGIBLE_STATUS = ["A", "P"];

        /// <summary>
        /// Policy status codes of VTG policies that may take a loan.
        /// </summary>
        public static readonly List<string> VTG_LOAN_ELIGIBLE_STATUS = ["A", "P"];

        /// <summary>
        /// Policy status codes of LSWVTG policies that may take a loan.
        /// </summary>
        public static readonly List<string> LSWVTG_LOAN_ELIGIBLE_STATUS = ["A", "P"];

        /// <summary>
        /// Suspend codes that bar an LSWVTG policy from a loan.
        /// </summary>
        public static readonly List<string> LSWVTG_LOAN_INELIGIBLE_SUSP_CODE = ["S", "D", "L"];

        /// <summary>
        /// Policy status codes of VTG policies that may take a withdrawal.
        /// </summary>
        public static readonly List<string> VTG_WITHDRAWAL_ELIGIBLE_STATUS = ["A", "P"];

        /// <summary>
        /// Policy status codes of policies that may change their allocations.
        /// </summary>
        public static readonly List<string> VTG_CHANGE_ALLOCATION_ELIGIBLE_STATUS = ["A", "P"];

        /// <summary>
        /// Fund numbers that an LSWVTG policy cannot allocate to.
        /// </summary>
        public static readonly List<string> LSWVTG_CHANGE_ALLOCATIONS_INELIGIBLE_FUNDS = ["7", "99"];

        /// <summary>
        /// Upper-cased annuity types whose LSWVTG policies are restricted.
        /// </summary>
        public static readonly List<string> LSWVTG_RESTRICTED_ANNUITIES = ["IMMEDIATE", "SPIA"];

        /// <summary>
        /// Upper-cased annuity types whose VTG policies are restricted.
        /// </summary>
        public static readonly List<string> VTG_RESTRICTED_ANNUITIES = ["IMMEDIATE", "SPIA"];

        /// <summary>
        /// Returned-payment codes that get a card on the home page: the premium and loan codes
        /// that ReturnedPaymentReasonInfo.PaymentTypeLegend names.
        /// </summary>
        public static readonly string[] ALLOWED_RETURNED_PAYMENT_TYPES = ["RGP", "OTP", "CUP", "DIP", "PPD", "PPP", "DPP", "PND", "PLI", "PLR", "RGLN", "OTLN", "LRCU"];

        /// <summary>
        /// Plan codes that may not take a standard loan in their first ten years, unless the
        /// configuration lists others.
        /// </summary>
        public static readonly List<string> RESTRICTED_PLAN_CODES = ["SPWL", "SPUL"];

        /// <summary>
        /// Rider (RBStatus) statuses of an inactive guaranteed lifetime income rider, with their text.
        /// </summary>
        public static readonly Dictionary<string, string> GLIR_INACTIVE_STATUS = new()
        {
            { "T", "Terminated" },
            { "X", "Expired" }
        };

        /// <summary>
        /// Rider (RBStatus) statuses in payout, with their text.
        /// </summary>
        public static readonly Dictionary<string, string> GLIR_PAYOUT_STATUS = new()
        {
            { "P", "In Payout" }
        };

        /// <summary>
        /// Display text of each rider (RBStatus) status.
        /// </summary>
        public static readonly Dictionary<string, string> GLIR_STATUS = new()
        {
            { "A", "Active" },
            { "E", "Elected" },
            { "P", "In Payout" },
            { "T", "Terminated" },
            { "X", "Expired" }
        };

        /// <summary>
        /// Two-letter codes of the states offered when an address is changed.
        /// </summary>
        public static List<string> STATE_LIST { get; } =
        [
            "AK", "AL", "AR", "AZ", "CA", "CO", "CT", "DC", "DE", "FL", "GA", "HI", "IA", "ID", "IL", "IN", "KS",
            "KY", "LA", "MA", "MD", "ME", "MI", "MN", "MO", "MS", "MT", "NC", "ND", "NE", "NH", "NJ", "NM", "NV",
            "NY", "OH", "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT", "VA", "VT", "WA", "WI", "WV", "WY"
        ];

        #endregion

        #region Nested

        /// <summary>
        /// Administration systems of a policy (Policy.SystemCode).
        /// </summary>
        public static class SystemCode
        {
            public const string INS = "INS";
            public const string VTG = "VTG";
            public const string LSWVTG = "LSWVTG";
            public const string FAST = "FAST";

            /// <summary>
            /// System codes of new-business applications, which are not policies yet.
            /// </summary>
            public static readonly List<string> NB_CODES = ["NB"];
        }

        /// <summary>
        /// Keys of the limits of fund requests (PolicyManager.GetFundRequestLimit).
        /// </summary>
        public static class FundLimitKeys
        {
            public const string MIN_TRAD_LOAN_AMOUNT = "MIN_TRAD_LOAN_AMOUNT";
            public const string MIN_LIFE_LOAN_AMOUNT = "MIN_LIFE_LOAN_AMOUNT";
            public const string MAX_LIFE_LOAN_AMOUNT = "MAX_LIFE_LOAN_AMOUNT";
            public const string MIN_LIFE_WITHDRAWAL_AMOUNT = "MIN_LIFE_WITHDRAWAL_AMOUNT";
            public const string MAX_LIFE_WITHDRAWAL_AMOUNT = "MAX_LIFE_WITHDRAWAL_AMOUNT";
            public const string STP_AMOUNT_LIMIT = "STP_AMOUNT_LIMIT";
            public const string LOAN_REQUEST = "LOAN_REQUEST";
            public const string LOAN_PAYMENT = "LOAN_PAYMENT";
            public const string ADDRESS_UPDATE_REQUEST = "ADDRESS_UPDATE_REQUEST";
            public const string ADDRESS_UPDATE = "ADDRESS_UPDATE";
            public const string EMAIL_UPDATE = "EMAIL_UPDATE";
            public const string MOBILE_UPDATE = "MOBILE_UPDATE";
            public const string PASSWORD_UPDATE = "PASSWORD_UPDATE";
            public const string BANK_UPDATE = "BANK_UPDATE";
            public const string BENEFICIARY = "BENEFICIARY";
            public const string POLICY_INFORCE = "POLICY_INFORCE";
        }

        /// <summary>
        /// Values of PolicyDetails.DeathBenefitType.
        /// </summary>
        public static class DeathBenefitType
        {
            public const string A = "A";
            public const string B = "B";
            public const string L = "L";
            public const string V = "V";
        }

        /// <summary>
        /// Tabs of the carousel screens.
        /// </summary>
        public static class CarouselTabs
        {
            /// <summary>
            /// Tabs of an active policy, each one a tab that PolicyDetailsView builds; PolicyManager
            /// removes LOAN, ALLOCATIONS and BENEFICIARIES when the policy lacks them (an inactive
            /// policy gets SUMMARY alone).
            /// </summary>
            public static readonly List<string> PolicyDetailsTabList = ["SUMMARY", "DETAILS", "ALLOCATIONS", "BENEFICIARIES", "LOAN", "TRANSACTIONS", "DOCUMENTS"];
        }

        /// <summary>
        /// Texts of the screens.
        /// </summary>
        public static class UI
        {
            /// <summary>
            /// Tooltips of the summary of a life policy, keyed by the lower-cased label.
            /// </summary>
            public static readonly Dictionary<string, string> TERM_TOOLTIPS_INFO = new()
            {
                { "current value", "The value of your policy today, before any surrender charges or outstanding loans." },
                { "current value vul", "The value of your policy today, made up of the values of the funds it is allocated to." },
                { "cash surrender value", "The amount you would receive if you surrendered the policy today." },
                { "cash value", "The value your policy has built up, before any surrender charges or outstanding loans." },
                { "loan balance", "The amount you have borrowed against your policy that is still to be repaid." },
                { "loan interest", "The interest charged on your loan balance." },
                { "loan pay-off total", "The amount needed today to repay your loan in full, interest included." },
                { "accrued interest", "The interest that has built up on your loan since it was last charged." },
                { "death benefit", "The amount paid to your beneficiaries." },
                { "payment mode", "How often your premium is due." },
                // The "Accumulated Value" info of the allocations tab (life policies only).
                { "accumulated value", "Earnings for strategies other than the Basic or Fixed Strategy are calculated at the end of " +
                    "your crediting period. Upon policy termination, we guarantee that you will receive the greater of the minimum amount or" +
                    " the minimum return calculation. This may result in a portion of your indexed (non-Basic or Fixed) strategy interest " +
                    "earnings being reallocated to your Basic Strategy balance." }
            };

            /// <summary>
            /// Tooltips of the summary of an annuity, keyed by the lower-cased label.
            /// </summary>
            public static readonly Dictionary<string, string> ANNUITIES_TOOLTIPS_INFO = new()
            {
                { "current value", "The value of your annuity today, before any surrender charges." },
                { "current value va", "The value of your annuity today, made up of the values of the funds it is allocated to." },
                { "surrender value", "The amount you would receive if you surrendered the annuity today." },
                { "accumulated value", "The value your annuity has built up from its contributions and earnings." },
                { "payment mode", "How often your contribution is due." }
            };

            /// <summary>
            /// Tooltips of the riders, keyed by the lower-cased rider type without "Rider".
            /// </summary>
            public static readonly Dictionary<string, string> RIDERS_TOOLTIPS_INFO = new()
            {
                { "accidental death benefit", "Pays an additional benefit if the insured dies as the result of an accident." },
                { "waiver of premium", "Waives your premiums if the insured becomes totally disabled." },
                { "other insured", "Provides term coverage on another person under this policy." },
                { "children's term", "Provides term coverage on the insured's children." },
                { "premium chronic care", "Gives early access to the death benefit if the insured becomes chronically ill. See disclosure" }
            };
        }

        /// <summary>
        /// Palettes of the charts.
        /// </summary>
        public static class Color
        {
            /// <summary>
            /// Colours of the funds in the allocation chart, in order.
            /// </summary>
            public static readonly string[] COLORS_ARRAY =
            [
                "#3389A3", "#E07424", "#3D9B35", "#7B3F99", "#D0021B", "#F5A623", "#1F4E79", "#8FBC8F",
                "#B8860B", "#5F9EA0", "#C71585", "#708090"
            ];
        }

        /// <summary>
        /// Response codes of the bank account verification.
        /// </summary>
        public static class ResponseCode
        {
            /// <summary>
            /// Codes whose account may still be used; the caller decides.
            /// </summary>
            public static readonly List<string> BANK_RESPONSE_SOFT_STOP_CODES = ["RT03", "RT05", "ND00"];

            /// <summary>
            /// Codes whose account is refused, each with its message in PaymentManager.
            /// </summary>
            public static readonly List<string> BANK_RESPONSE_HARD_STOP_CODES = ["GS01", "ND01", "GN05", "GS02", "RT01", "RT02", "GP01", "CA01", "RT04"];
        }

        /// <summary>
        /// Contact types of a party's phone numbers and e-mails.
        /// </summary>
        public static class ContactType
        {
            /// <summary>
            /// Contact types of a mobile phone.
            /// </summary>
            public static readonly List<string> MOBILE_CONTACT_TYPES = ["CP", "MP", "C"];
        }

        /// <summary>
        /// Date formats of the date pickers.
        /// </summary>
        public static class DateFormat
        {
            /// <summary>
            /// Formats a picked date may be shown in.
            /// </summary>
            public static readonly string[] DATE_FORMATS = ["MM/dd/yyyy", "M/d/yyyy", "MM/dd/yy", "yyyyMMdd", "yyyy-MM-dd", "dd-MMM-yyyy", "MMM dd, yyyy", "dd MMM, yyyy"];
        }

        #endregion
    }
}
