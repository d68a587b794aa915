// Stands in for the Lync client SDK (Microsoft.Lync.Model): the IAsyncResult of its Begin/End pairs, which complete at once.
using System;
using System.Threading;

namespace Microsoft.Lync.Model
{
    internal class LyncAsyncResult : IAsyncResult
    {
        private LyncAsyncResult(object asyncState, object result)
        {
            AsyncState = asyncState;
            Result = result;
        }

        public object AsyncState { get; }
        public object Result { get; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;

        internal static IAsyncResult Complete(AsyncCallback callback, object asyncState, object result)
        {
            var asyncResult = new LyncAsyncResult(asyncState, result);
            callback?.Invoke(asyncResult);
            return asyncResult;
        }
    }
}
