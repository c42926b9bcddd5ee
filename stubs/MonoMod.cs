// Stand-in for MonoMod.RuntimeDetour: a Hook that hands its detour to Harmony.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MonoMod.RuntimeDetour
{
    // Hooks an instance method with no arguments by an Action<Action<T>, T>. Hooks on one method
    // chain: the newest runs first, and the first one's orig runs the method's own body.
    public class Hook
    {
        private static readonly Dictionary<MethodBase, List<Hook>> chains = new Dictionary<MethodBase, List<Hook>>();

        // Set just before orig calls the method again, so that its prefix lets the body run.
        [ThreadStatic]
        private static bool runOriginal;

        private readonly MethodBase from;
        private readonly Delegate to;

        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply()
        {
            if (!chains.TryGetValue(from, out var chain))
            {
                chains[from] = chain = new List<Hook>();
#if NET
                var prefix = typeof(Hook).GetMethod(nameof(Prefix), BindingFlags.Static | BindingFlags.NonPublic);
                new HarmonyLib.Harmony(nameof(MonoMod)).Patch(from, new HarmonyLib.HarmonyMethod(prefix));
#endif
            }
            if (!chain.Contains(this))
                chain.Add(this);
        }

        public void Undo() => chains[from].Remove(this);

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            var chain = chains[__originalMethod];
            if (runOriginal || chain.Count == 0)
            {
                runOriginal = false;
                return true;
            }
            Call(chain.ToArray(), chain.Count - 1, __instance);
            return false;
        }

        // Runs hook i of the chain, or the method's own body below the first hook.
        private static void Call(Hook[] chain, int i, object self)
        {
            try
            {
                if (i < 0)
                {
                    runOriginal = true;
                    chain[0].from.Invoke(self, null);
                    return;
                }
                var hook = chain[i];
                var orig = Delegate.CreateDelegate(hook.to.GetType().GetGenericArguments()[0], new Orig { chain = chain, i = i - 1 }, typeof(Orig).GetMethod(nameof(Orig.Run)));
                hook.to.DynamicInvoke(orig, self);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private class Orig
        {
            public Hook[] chain;
            public int i;

            public void Run(object self) => Call(chain, i, self);
        }
    }
}
