/*
 * Generates fifty orders with IceCreamFactory and checks each against the known menus: one base,
 * distinct flavours and toppings within their counts, a price equal to the sum of the part prices,
 * and a description made of the part names.
 */
using Xunit;

public class OrderTests
{
    static readonly string[] Bases = { "Cone", "Cup" };
    static readonly string[] Flavours = { "Vanilla", "Strawberry", "Banana", "Chocolate", "Mint" };
    static readonly string[] Toppings = { "Flake", "Chocolate chips", "Sprinkles" };

    [Fact]
    public void AnOrderHasOneBaseOneToThreeDistinctFlavoursAndOneOrTwoToppingsPricedAndNamed()
    {
        var factory = new IceCreamFactory();
        var firstFlavours = new HashSet<string>();
        // Fifty draws make it unlikely that one flavour always comes first if the list really is
        // shuffled.
        for (int i = 0; i < 50; i++)
        {
            var order = factory.Generate();

            Assert.Contains(order.Base.Name, Bases);
            Assert.InRange(order.Flavours.Count, 1, 3);
            Assert.All(order.Flavours, f => Assert.Contains(f.Name, Flavours));
            Assert.Equal(order.Flavours.Count, order.Flavours.Select(f => f.Name).Distinct().Count());
            Assert.InRange(order.Toppings.Count, 1, 2);
            Assert.All(order.Toppings, t => Assert.Contains(t.Name, Toppings));
            Assert.Equal(order.Toppings.Count, order.Toppings.Select(t => t.Name).Distinct().Count());

            // Collected here for the shuffling check after the loop.
            firstFlavours.Add(order.Flavours[0].Name);

            var parts = new[] { order.Base }.Concat(order.Flavours).Concat(order.Toppings).ToList();
            Assert.Equal(parts.Sum(p => p.Price), order.GetPrice());
            // E.g. a Cone, Vanilla and Flake order is described as "Cone,Vanilla,Flake," with a
            // trailing comma.
            Assert.Equal(string.Concat(parts.Select(p => p.Name + ",")), order.GetDescription());
        }
        // The list is shuffled before flavours are taken, so the first one varies.
        Assert.True(firstFlavours.Count > 1);
    }
}
