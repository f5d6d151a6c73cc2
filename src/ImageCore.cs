/*
 * Runs still-image recognition through the kernel, per numbered channel, and wraps each kernel
 * decision in a PlateNumber. Every file, Bitmap and matrix overload ends in the matrix-and-token
 * ProcessImage. The async variants only run that call on the thread pool, without a token. Per
 * channel, concurrent dictionaries keep a busy mark, a rate limiter and the timer of the latest
 * call, which the next call waits on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Recar2.Algorithms;
using Mallenom.Imaging;
using Mallenom.Verify;

namespace Recar2
{
    [ComVisible(false)]
    public sealed class ImageCore : BaseCore
    {
        /// <summary>
        /// A present key marks the channel busy; the stored bool is never read.
        /// </summary>
        private readonly ConcurrentDictionary<int, bool> _isBusyProcessImageChannel =
            new ConcurrentDictionary<int, bool>();

        /// <summary>
        /// Holds, per channel, the timer started by the most recent call; each call swaps in its
        /// own timer and takes out the old one.
        /// </summary>
        private readonly ConcurrentDictionary<int, DurationSync> _channelsDuration =
            new ConcurrentDictionary<int, DurationSync>();

        private readonly ConcurrentDictionary<int, ImageProcessLimiter> _processImageChannelLimiters =
            new ConcurrentDictionary<int, ImageProcessLimiter>();

        public ImageCore(ImageCoreInitializationParameters parameters = null)
            : base(parameters, parameters.ForKernel())
        {
        }

        protected override void Disposing()
        {
            // Disposes the timers still stored; each replaced timer was disposed by the call that
            // took it out.
            foreach (DurationSync sync in _channelsDuration.Values.ToArray())
            {
                sync.Dispose();
            }
        }

        /// <summary>
        /// Only one call per channel may run at a time; a second one throws. The busy mark is taken
        /// in one step, so of two callers that arrive at the same moment only one gets through.
        /// After recognition the call waits until at least ImageProcessMinDuration has
        /// passed since the previous call on the channel, which spreads calls out.
        /// </summary>
        public IReadOnlyCollection<PlateNumber> ProcessImage(IImageMatrix matrix, CancellationToken cancellationToken,
            int channelNum = 0)
        {
            Argument.IsTrue(_isBusyProcessImageChannel.TryAdd(channelNum, false), "channelNum",
                "Канал занят обработкой изображения.");
            var limiter = GetLimiter(channelNum);

            // The swap happens before the limiter check, so a call the limiter rejects still
            // restarts the waiting window for the next caller.
            var durationSync = GetDurationSync(channelNum);
            try
            {
                if (!limiter.CanProcessed(DateTime.Now))
                    throw new InvalidOperationException("Превышен лимит количества распознаваемых изображений.");

                var numbers = _kernel.ProcessImage(matrix, channelNum).Select(decision => new PlateNumber(decision))
                    .ToArray();

                // This is null on a channel's first call, so there is no wait. With a 500 ms
                // minimum: a call at 0 ms stores timer T, and the next call at 200 ms takes T and,
                // after recognition, blocks until T fires at 500 ms. A cancelled token throws
                // OperationCanceledException here, and the numbers are not returned.
                durationSync?.Wait(cancellationToken);

                return numbers;
            }
            finally
            {
                // Disposes only the previous call's timer; this call's own timer stays stored for
                // the next caller.
                durationSync?.Dispose();
                _isBusyProcessImageChannel.TryRemove(channelNum, out _);
            }
        }

        private ImageProcessLimiter GetLimiter(int channelNum)
        {
            // A new limiter is built on every call, but the update delegate keeps the existing
            // one, so after the first call the new one is discarded.
            return _processImageChannelLimiters.AddOrUpdate(channelNum,
                new ImageProcessLimiter(TimeInterval, ImageCountLimit), (i, limiter) => limiter);
        }

        public IReadOnlyCollection<PlateNumber> ProcessImage(IImageMatrix matrix, int channelNum = 0)
        {
            return ProcessImage(matrix, default(CancellationToken), channelNum);
        }

        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(IImageMatrix matrix, int channelNum = 0)
        {
            return Task.Run(() => ProcessImage(matrix, channelNum));
        }

        public IReadOnlyCollection<PlateNumber> ProcessImage(Bitmap image, int channelNum = 0)
        {
            return ProcessImage(new Matrix(image), channelNum);
        }

        public IReadOnlyCollection<PlateNumber> ProcessImage(Bitmap image, CancellationToken cancellationToken,
            int channelNum = 0)
        {
            return ProcessImage(new Matrix(image), cancellationToken, channelNum);
        }


        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(Bitmap image, int channelNum = 0)
        {
            return Task.Run(() => ProcessImage(image, channelNum));
        }

        public IReadOnlyCollection<PlateNumber> ProcessImage(string filename, int channelNum = 0)
        {
            // The bitmap is disposed as soon as recognition returns.
            using (var image = new Bitmap(filename))
            {
                return ProcessImage(image, channelNum);
            }
        }

        public IReadOnlyCollection<PlateNumber> ProcessImage(string filename, CancellationToken cancellationToken,
            int channelNum = 0)
        {
            using (var image = new Bitmap(filename))
            {
                return ProcessImage(image, cancellationToken, channelNum);
            }
        }

        public Task<IReadOnlyCollection<PlateNumber>> ProcessImageAsync(string filename, int channelNum = 0)
        {
            return Task.Run(() => ProcessImage(filename, channelNum));
        }

        private DurationSync GetDurationSync(int channelNum)
        {
            // The timer starts counting here, when this call begins, not when the next call
            // arrives.
            var value = new DurationSync(ImageProcessMinDuration);
            DurationSync sync = null;

            // The add branch leaves sync null, and the update branch records the old timer before
            // replacing it. AddOrUpdate may run the update delegate more than once under
            // contention, and sync keeps the value from the last run.
            _channelsDuration.AddOrUpdate(channelNum, i => value, (i, s) =>
            {
                sync = s;
                return value;
            });

            return sync;
        }

        private sealed class DurationSync : IDisposable
        {
            private readonly Timer _timer;
            private readonly ManualResetEventSlim _slim;

            /// <summary>
            /// A one-shot timer, because the period is Timeout.Infinite: the event is set once after
            /// duration milliseconds.
            /// </summary>
            public DurationSync(long duration)
            {
                _slim = new ManualResetEventSlim();
                _timer = new Timer(state =>
                {
                    _slim.Set();
                }, null, duration, Timeout.Infinite);
            }

            public void Dispose()
            {
                _timer.Dispose();
                _slim.Dispose();
            }

            public void Wait(CancellationToken cancellationToken)
            {
                _slim.Wait(cancellationToken);
            }
        }
    }
}
