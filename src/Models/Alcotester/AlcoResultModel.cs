/*
 * Plain property containers with no logic; AlcoResultModel holds one AnalyzerStatModel and also an
 * array of them.
 */
namespace local_api.Models.Alcotester
{
    public class AlcoResultModel
    {
        public string startTest { get; set; }
        public AnalyzerStatModel AnalyzerStat {  get; set; }
        public AnalyzerStatModel[] Result { get; set; }
    }

    public class AnalyzeResultModel
    {
        /// <summary>
        /// Like the other three properties, this is nullable, so an unset value stays null rather
        /// than false or zero.
        /// </summary>
        public bool? Success { set; get; }
        public bool? Cleaning { set; get; }
        public bool? AccessAllow { set; get; }
        public double? Value { set; get; }
    }
    

    public class AnalyzerStatModel
    {
        public int Code { get; set; }
        public double? Result { get; set; }
    }
}
