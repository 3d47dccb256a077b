// Stands in for ZXing.Net.Mobile's ZXing.Mobile.MobileBarcodeScanner.
// The camera scanner is not rebuilt: Scan() waits for the code the host user types
// (the host passes it to SupplyCode).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        static TaskCompletionSource<Result> pending;

        public Task<Result> Scan()
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending = scan;
            Console.WriteLine("scanner open: type scan <code>");
            return scan.Task;
        }

        /// <summary>Completes the open scan with the given code; false when no scan is open.</summary>
        public static bool SupplyCode(string code)
        {
            var scan = Interlocked.Exchange(ref pending, null);
            if (scan == null) return false;
            scan.SetResult(new Result(code, null, null, BarcodeFormat.CODE_128));
            return true;
        }
    }
}
