namespace Solmedex.Model.Tables
{
    /// <summary>
    /// Remain is decimal, so amounts are kept without floating-point rounding.
    /// </summary>
    public class Edu_CertificateIssue
    {
        public long CertificateIssue_ID { get; set; }
        public string Certificate_Name { get; set; }
        public string CertificateIssue_PDFFile { get; set; }
        public decimal CertificateIssue_Remain { get; set; }
    }
}
