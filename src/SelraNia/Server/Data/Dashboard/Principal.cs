namespace SelraNia.Server.Data.Dashboard
{
    /// <summary>
    /// Principal of the dashboard; PrincipalID 0 stands for none.
    /// </summary>
    public class Principal
    {
        public long PrincipalID { get; set; }
    }
}
