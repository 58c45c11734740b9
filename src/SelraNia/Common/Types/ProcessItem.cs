namespace SelraNia.Common.Types
{
    /// <summary>
    /// Item of a business process, as the Process Explorer shows it.
    /// </summary>
    public class ProcessItem
    {
        public string Subject { get; set; }
        public string Link { get; set; }
        public bool Selected { get; set; }
    }
}
