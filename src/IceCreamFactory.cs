/*
 * Builds a random ice cream order and prices it. Generate picks one base, one to three flavours
 * and one or two toppings, each drawn from a fixed menu rebuilt on every call, and stores them on
 * a new IceCream. IceCream then sums the component prices with GetPrice and joins their names with
 * GetDescription. IceCreamComponentNames holds the display names the menu entries use.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;

//Responsible for generating options for the IceCream.
public class IceCreamFactory
{
    public IceCreamFactory() { }

    /// <summary>
    /// Each call builds fresh menu lists and components, so two orders never share list instances,
    /// and the three steps draw independently of each other.
    /// </summary>
    public IceCream Generate()
    {
        var result = new IceCream();

        result.Base = GenerateBase();
        result.Flavours = GenerateFlavours();
        result.Toppings = GenerateToppings();

        return result;
    }

    /// <summary>
    /// Returns between 1 and count entries taken from the front of components after Shuffle.
    /// UnityEngine.Random.Range with int arguments excludes its upper bound, so Range(1, count + 1)
    /// yields 1..count. count must not exceed components.Count or the loop indexes past the end.
    /// The returned list holds references to the same component objects.
    /// </summary>
    private List<IceCreamComponent> TakeRandom(List<IceCreamComponent> components, int count)
    {
        components.Shuffle();
        var length = UnityEngine.Random.Range(1, count + 1);

        var result = new List<IceCreamComponent>();
        for (int i = 0; i < length; i++)
        {
            result.Add(components[i]);
        }

        return result;
    }

    private List<IceCreamComponent> GenerateToppings()
    {
        var list = new List<IceCreamComponent>() {
            new IceCreamComponent(IceCreamComponentNames.Topping_Flake, 0.99m),
            new IceCreamComponent(IceCreamComponentNames.Topping_ChocolateChips, 0.69m),
            new IceCreamComponent(IceCreamComponentNames.Topping_Sprinkles, 0.39m)
        };

        // With count 2, an order gets one or two toppings out of the three on this menu.
        return TakeRandom(list, 2);
    }

    private List<IceCreamComponent> GenerateFlavours()
    {
        var list = new List<IceCreamComponent>() {
            new IceCreamComponent(IceCreamComponentNames.Flavour_Vanilla, 1.99m),
            new IceCreamComponent(IceCreamComponentNames.Flavour_Strawberry, 2.29m),
            new IceCreamComponent(IceCreamComponentNames.Flavour_Banana, 2.09m),
            new IceCreamComponent(IceCreamComponentNames.Flavour_Chocolate, 2.19m),
            new IceCreamComponent(IceCreamComponentNames.Flavour_Mint, 2.09m),
        };

        // With count 3, an order gets one to three of the five flavours.
        return TakeRandom(list, 3);
    }

    private IceCreamComponent GenerateBase()
    {
        var list = new List<IceCreamComponent>() {
            new IceCreamComponent(IceCreamComponentNames.Base_Cone, 0.78m),
            new IceCreamComponent(IceCreamComponentNames.Base_Cup, 0.65m),
        };

        // Range(0, 2) returns 0 or 1, so Cone and Cup are picked with equal chance.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}

/// <summary>
/// Holds one order. The setters are internal, so only this assembly can fill it. GetPrice and
/// GetDescription need all three properties non-null, which Generate provides.
/// </summary>
public class IceCream
{
    public IceCream() { }

    public IceCreamComponent Base { get; internal set; }
    public List<IceCreamComponent> Flavours { get; internal set; }
    public List<IceCreamComponent> Toppings { get; internal set; }

    /// <summary>
    /// Adds the base, flavour and topping prices as decimal, so cents stay exact: Cone 0.78 +
    /// Vanilla 1.99 + Sprinkles 0.39 gives 3.16.
    /// </summary>
    public decimal GetPrice()
    {
        var result = 0.0m;

        result += Base.Price;
        foreach (var flavour in Flavours)
        {
            result += flavour.Price;
        }
        foreach (var topping in Toppings)
        {
            result += topping.Price;
        }

        return result;
    }

    /// <summary>
    /// Every name, including the last, is followed by a comma, giving for example
    /// "Cone,Vanilla,Sprinkles,".
    /// </summary>
    public string GetDescription()
    {
        var result = new System.Text.StringBuilder();

        result.Append(Base.Name).Append(",");
        foreach (var flavour in Flavours)
        {
            result.Append(flavour.Name).Append(",");
        }
        foreach (var topping in Toppings)
        {
            result.Append(topping.Name).Append(",");
        }

        return result.ToString();
    }
}

public class IceCreamComponent
{
    public IceCreamComponent(string name, decimal price)
    {
        this.Name = name;
        this.Price = price;
    }

    public string Name { get; set; }
    public decimal Price { get; set; }
}

public static class IceCreamComponentNames
{
    public const string Base_Cone = "Cone";
    public const string Base_Cup = "Cup";
    public const string Flavour_Vanilla = "Vanilla";
    public const string Flavour_Strawberry = "Strawberry";
    public const string Flavour_Banana = "Banana";
    public const string Flavour_Chocolate = "Chocolate";
    public const string Flavour_Mint = "Mint";
    public const string Topping_Flake = "Flake";
    public const string Topping_ChocolateChips = "Chocolate chips";
    public const string Topping_Sprinkles = "Sprinkles";
}
