/*
 * Sets a direct ClientStateEnum value and a direct info text.
 */
namespace ELTENOR.Client
{
    public interface IClientDirectState
    {
        void SetDirectState(ClientStateEnum clientState);

        void SetDirectInfo(string directInfo);
    }

}
