using System;
using PelnoRex;
using RallaLix.Model;
using Xunit;

public class PelnoRexTests
{
    [Fact]
    public void ExtendedDelegateFansOutAndReplaysLastData()
    {
        ExtendedDalvaViaServiceDelegate del = new ExtendedDalvaViaServiceDelegate();
        int calls = 0;
        DalvaViaServiceDelegate first = (cmd, state) => calls++;
        del.AddEventHandler(first, EventCondition.FireToNoSubscriber);
        del.TriggerEvent("OnLogIn", true);
        Assert.Equal(1, calls);

        object[] replayed = null;
        del.AddEventHandler((cmd, state) => replayed = state, EventCondition.FireToCurrentSubscriber);
        Assert.Equal(new object[] { true }, replayed);
        Assert.Equal(1, calls);

        del.RemoveEventHandler(first, EventCondition.FireToNoSubscriber);
        del.TriggerEvent("OnLogOut", false);
        Assert.Equal(1, calls);
        Assert.Equal(new object[] { false }, replayed);
    }
}
