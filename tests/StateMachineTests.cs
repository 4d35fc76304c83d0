/*
 * Checks the order of StateMachine<S> callbacks through one log. Begin and end run inside SetState
 * itself, updates run only in UpdateState, and nothing runs before a state is set.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public class StateMachineTests
    {
        enum S { A, B }

        [Fact]
        public void SetStateEndsTheOldStateAndBeginsTheNewOneAtOnceEvenTheSameOne()
        {
            var log = new List<string>();
            var sm = new StateMachine<S>();
            // A's begin gets the previous state and its end the next one. B's begin takes no
            // argument and B has no end, so leaving B logs nothing.
            sm.Add(S.A, (S pre) => log.Add("begin A from " + pre), (Action)(() => log.Add("update A")), (Action<S>)(next => log.Add("end A to " + next)));
            sm.Add(S.B, (Action)(() => log.Add("begin B")), (StateMachine<S>.Method)(() => log.Add("update B")), null);

            sm.UpdateState();
            Assert.Empty(log);
            // The first begin logs "from A" because, with no state set yet, the previous state is
            // the enum's default, A.
            sm.SetState(S.A);
            sm.UpdateState();
            sm.SetState(S.B);
            // Setting B while in B runs its begin again, so "begin B" appears twice.
            sm.SetState(S.B);
            sm.UpdateState();
            // With both flags off, the switch to A logs nothing. ReloadState then ends and begins
            // A, with A as both next and previous.
            sm.SetState(S.A, isExecuteEndState: false, isExecuteStartState: false);
            sm.ReloadState();

            Assert.Equal(new[] { "begin A from A", "update A", "end A to B", "begin B", "begin B", "update B", "end A to A", "begin A from A" }, log);
            Assert.Equal(S.A, sm.CurrentState);
        }
    }
}
