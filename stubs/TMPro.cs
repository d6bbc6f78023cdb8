// Stand-in for TextMeshPro: ReceiveIMUValues imports the namespace but uses none of it.
namespace TMPro
{
}
