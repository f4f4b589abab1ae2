namespace RallaLix.VellaVel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.6387")]
    public delegate void acceptNetworkInviteCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
