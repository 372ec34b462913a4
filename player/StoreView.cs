// MainScene's the store view, its products and share buttons, and the sale badge.
namespace Player
{
    public static class StoreView
    {
        public static void Build(MainUi ui)
        {
        }
    }
}
