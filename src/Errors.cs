namespace Fiskal
{
}
