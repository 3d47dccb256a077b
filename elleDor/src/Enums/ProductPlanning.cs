/*
 * Product planning types: None -1, Sales 0, Purchase 1, Production 6.
 */
namespace elleDor.Enums
{
    public class ProductPlanning
    {
        public enum PlanningTypes
        {
            None = -1,
            Sales,
            Purchase,
            Production = 6
        };
    };
}
