namespace JP_LPR_Server.Base
{
    public class BaseViewModel : BindableBase
    {
    }
}
