namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The economic summary of one spot crude evaluation as shown on the results tab: the
    /// evaluation case number and the margins and prices already formatted with their units.
    /// </summary>
    public class EvaluationEconomicSummary
    {
        public string CaseNumber { get; set; }

        public string RefGrossMargin { get; set; }

        public string EvaGrossMargin { get; set; }

        public string BreokevenPrice { get; set; }

        public string TradePotential { get; set; }
    }
}
