namespace SELREFEN.Win7.Services
{
    /// <summary>
    /// A service that AppServices starts and stops as a group.
    /// </summary>
    public interface IAppService
    {
        void Start();
        void Stop();
    }
}
