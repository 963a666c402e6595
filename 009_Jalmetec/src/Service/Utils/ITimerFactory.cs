namespace Jalmetec.Service.Utils
{
}
