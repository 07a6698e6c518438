/*
 * Models notes and coins and simulates a customer paying. CreateDenominations gives a fixed dollar
 * set ordered from 50 down to one cent. ReceiveMoney draws random entries from such a list, with
 * repeats allowed, until their total reaches the bill. Note and Coin only set Type on the Money
 * base, which holds the value and builds the text shown for it.
 */
using System;
using System.Collections.Generic;

public class MoneyFactory
{
    public MoneyFactory()
    {

    }

    public List<Money> CreateDenominations(string countryCode)
    {
        List<Money> result = new List<Money>();

        result.Add(new Note("$", 50m));
        result.Add(new Note("$", 20m));
        result.Add(new Note("$", 10m));
        result.Add(new Note("$", 5m));
        result.Add(new Note("$", 2m));
        result.Add(new Note("$", 1m));
        // Coins pass "50" as their display text, while notes use value.ToString(). ToString puts
        // the symbol first, so it gives "$50" for the 50 note and "¢50" for the 50 cent coin.
        result.Add(new Coin("50", "¢", 0.50m, EnumMoneyType.SilverCoin));
        result.Add(new Coin("25", "¢", 0.25m, EnumMoneyType.SilverCoin));
        result.Add(new Coin("10", "¢", 0.10m, EnumMoneyType.SilverCoin));
        result.Add(new Coin("5", "¢", 0.05m, EnumMoneyType.SilverCoin));
        result.Add(new Coin("1", "¢", 0.01m, EnumMoneyType.BronzeCoin));

        return result;
    }

    /// <summary>
    /// Always returns at least one piece, then keeps adding until the sum is at least bill, so it
    /// may overpay: for a bill of 3.16, draws of 1, 0.25 and 5 stop at 6.25. denominations must be
    /// non-empty and contain a positive value for the loop to end.
    /// </summary>
    public List<Money> ReceiveMoney(decimal bill, List<Money> denominations)
    {
        List<Money> monies = new List<Money>();

        monies.Add(GetMoreMoney(denominations));

        while (bill > Sum(monies))
        {
            monies.Add(GetMoreMoney(denominations));
        }

        return monies;
    }

    private Money GetMoreMoney(List<Money> denominations)
    {
        return denominations[UnityEngine.Random.Range(0, denominations.Count)];
    }

    private decimal Sum(List<Money> monies)
    {
        decimal result = 0m;
        foreach (var money in monies)
        {
            result += money.Value;
        }
        return result;
    }
}

public class Note : Money
{
    public Note(string currencySymbol, decimal value) :
        base(currencySymbol, value)
    {
        this.Type = EnumMoneyType.Note;
    }

    public Note(string displayValue, string currencySymbol, decimal value) : base(displayValue, currencySymbol, value)
    {
        this.Type = EnumMoneyType.Note;

    }
}

public class Coin : Money
{
    public Coin(string currencySymbol, decimal value, EnumMoneyType moneyType) :
        base(currencySymbol, value)
    {
        this.Type = moneyType;
    }

    public Coin(string displayValue, string currencySymbol, decimal value, EnumMoneyType moneyType) : base(displayValue, currencySymbol, value)
    {
        this.Type = moneyType;
    }
}

public abstract class Money
{
    public Money(string displayValue, string currencySymbol, decimal value)
    {
        this.DisplayValue = displayValue;
        this.CurrencySymbol = currencySymbol;
        this.Value = value;
    }

    /// <summary>
    /// DisplayValue is the default decimal text of value, so 50m becomes "50".
    /// </summary>
    public Money(string currencySymbol, decimal value)
    {
        this.DisplayValue = value.ToString();
        this.CurrencySymbol = currencySymbol;
        this.Value = value;
    }

    public string DisplayValue { get; private set; }
    public string CurrencySymbol { get; private set; }
    public decimal Value { get; private set; }
    public EnumMoneyType Type { get; protected set; }

    public override string ToString()
    {
        return string.Format("{0}{1}", CurrencySymbol, DisplayValue);
    }
}

public enum EnumMoneyType { Note = 0, GoldCoin = 1, SilverCoin = 2, BronzeCoin = 3 }
