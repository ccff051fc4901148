/*
 * Projection reply that also holds display values for four income bars in .NET MAUI. Each of the
 * four age slots has an age, an income text, a bar height, and a font and color for its income
 * label. Only the age and income fields are renamed for JSON.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace PelveTra.Models
{
    public class ProjectionsResponse
    {
        public decimal MonthlyContribution { get; set; }
        public int RetirementAge { get; set; }
        public string CurrentAge { get; set; }

        /// <summary>
        /// JSON keys are shifted by one: Age1 reads Age2 and so on through Age4 reading Age5, and
        /// the income fields follow the same pattern. A key named Age1 or IncomeAtAge1 is therefore
        /// not bound.
        /// </summary>
        [JsonProperty("Age2")]
        public string Age1 { get; set; }

        [JsonProperty("Age3")]
        public string Age2 { get; set; }

        [JsonProperty("Age4")]
        public string Age3 { get; set; }

        [JsonProperty("Age5")]
        public string Age4 { get; set; }

        [JsonProperty("IncomeAtAge2")]
        public string IncomeAtAge1 { get; set; }

        [JsonProperty("IncomeAtAge3")]
        public string IncomeAtAge2 { get; set; }

        [JsonProperty("IncomeAtAge4")]
        public string IncomeAtAge3 { get; set; }

        [JsonProperty("IncomeAtAge5")]
        public string IncomeAtAge4 { get; set; }

        /// <summary>
        /// Bar heights have no JSON rename and stay 0 unless a matching key arrives or a caller
        /// sets them.
        /// </summary>
        public double BarHeightAge1 { get; set; }
        public double BarHeightAge2 { get; set; }
        public double BarHeightAge3 { get; set; }
        public double BarHeightAge4 { get; set; }

        /// <summary>
        /// Every label starts at regular weight in color #3F403C. Setting one slot's font or color
        /// changes only that slot's label.
        /// </summary>
        public FontAttributes IncomeFontAge1 { get; set; } = FontAttributes.None;
        public FontAttributes IncomeFontAge2 { get; set; } = FontAttributes.None;
        public FontAttributes IncomeFontAge3 { get; set; } = FontAttributes.None;
        public FontAttributes IncomeFontAge4 { get; set; } = FontAttributes.None;

        public Color IncomeColorAge1 { get; set; } = Color.FromArgb("#3F403C");
        public Color IncomeColorAge2 { get; set; } = Color.FromArgb("#3F403C");
        public Color IncomeColorAge3 { get; set; } = Color.FromArgb("#3F403C");
        public Color IncomeColorAge4 { get; set; } = Color.FromArgb("#3F403C");
    }
}
