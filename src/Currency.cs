/*
 * Tracks an integer resource amount and raises onUpdateAmount with the old and new values after
 * every change. Spending is refused when it exceeds the amount unless forced, and spending and
 * setting both clamp at zero, while adding clamps to GetMaxAmount when that delegate is set. Every
 * mutator ends in CommitAmount, which forwards to OnUpdated, so listeners see each successful
 * change.
 */
using System;
using UnityEngine;

public class Currency
{
    /// <summary>
    /// Called when amount is updated.
    /// Param0 = old amount. Param1 = new amount.
    /// Param2 = isInstant.
    /// </summary>
    public event Action<int, int, bool> onUpdateAmount;

    public string name = string.Empty;
    public int dataId;

    public int defaultAmount;

    public delegate int GetMaximum();

    public GetMaximum GetMaxAmount;

    int amount;

    public Currency(int defaultAmount)
    {
        this.defaultAmount = defaultAmount;
    }

    public void ResetAmount()
    {
        SetAmount(defaultAmount, true);
    }

    public bool CanSpend(float spendAmount)
    {
        // Mathf.RoundToInt rounds halves to even, so 2.5 is checked as 2 and 3.5 as 4.
        return CanSpend(Mathf.RoundToInt(spendAmount));
    }

    public bool CanSpend(int spendAmount)
    {
        return spendAmount <= amount;
    }

    public bool SpendAmount(float spendAmount)
    {
        return SpendAmount(Mathf.RoundToInt(spendAmount), false);
    }

    public bool SpendAmount(int spendAmount)
    {
        return SpendAmount(spendAmount, false);
    }

    public bool SpendAmount(int spendAmount, bool isForceSpend)
    {
        // A forced spend may exceed the balance and is clamped to 0, e.g. amount 30 force-spending
        // 50 leaves 0; spends always notify as instant.
        if (spendAmount <= amount || isForceSpend)
        {
            int oldAmount = this.amount;

            amount -= spendAmount;

            if (amount < 0)
            {
                amount = 0;
            }

            CommitAmount(oldAmount, true);

            return true;
        }

        return false;
    }

    public void AddAmount(int addAmount)
    {
        AddAmount(addAmount, true);
    }

    public void AddAmount(int addAmount, bool isInstant)
    {
        int oldAmount = this.amount;

        amount += addAmount;

        // With a maximum of 100, amount 90 plus 25 becomes 100.
        if (GetMaxAmount != null && amount > GetMaxAmount())
        {
            amount = GetMaxAmount();
        }

        CommitAmount(oldAmount, isInstant);
    }

    /// <summary>
    /// Unlike AddAmount, these two read GetMaxAmount without a null check, so the delegate must be
    /// assigned before calling them.
    /// </summary>
    public bool CanAddAmount(int addAmount)
    {
        return (amount + addAmount <= GetMaxAmount());
    }

    public int GetCapacityLeft()
    {
        return GetMaxAmount() - amount;
    }

    public int GetAmount()
    {
        // A stored -1 counts as unset and is replaced by defaultAmount, notifying listeners,
        // before it is returned.
        if (amount == -1)
        {
            SetAmount(defaultAmount, true);
        }

        return amount;
    }

    public int GetRemainingAmount()
    {
        // Negative when the amount exceeds the default, e.g. default 10 and amount 14 give -4.
        return defaultAmount - GetAmount();
    }

    public void SetAmount(int newAmount)
    {
        SetAmount(newAmount, false);
    }

    public void SetAmount(int newAmount, bool isInstant)
    {
        int oldAmount = this.amount;

        this.amount = newAmount;

        if (this.amount < 0)
        {
            this.amount = 0;
        }

        CommitAmount(oldAmount, isInstant);
    }

    void CommitAmount(int oldAmount, bool isInstant)
    {
        OnUpdated(oldAmount, isInstant);
    }

    public void OnUpdated()
    {
        // Rebroadcasts the current state with old and new both equal to amount.
        OnUpdated(amount, true);
    }

    public void OnUpdated(int oldAmount, bool isInstant)
    {
        if (onUpdateAmount != null)
        {
            onUpdateAmount(oldAmount, amount, isInstant);
        }
    }
}
