/*
 * Accumulates progress for one builder and forwards each value to a callback, gated by a predicate
 * checked before every report. Callers add increments through UpdateProgress and may put
 * exceptions into the bag exposed by Exceptions. PushProgressCompleteUpdate then reports 1, as
 * Success when the bag is empty or as Error with every gathered exception in one
 * AggregateException.
 */
using RensazaCommon.Events.Enums;
using RensazaCommon.Events.Interfaces;
using System;
using System.Collections.Concurrent;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
    internal sealed class AssetContainerBuilderProgressEmitter
    {
        /// <summary>
        /// Guards the read-modify-write of _Progress so that concurrent increments are not lost.
        /// </summary>
        private readonly             object                               _ProgressLock;
        private                      float                                _Progress;

        private readonly Action<float, EventType, AggregateException> _ProgressUpdatedDelegate;
        /// <summary>
        /// Checked at the start of each report method; when it returns false nothing is accumulated
        /// or reported.
        /// </summary>
        private readonly Func<bool>                                   _IsDelegateSubscribedTo;

        private                      ConcurrentBag<Exception>             _Exceptions;

        public AssetContainerBuilderProgressEmitter(Action<float, EventType, AggregateException> ProgressUpdatedDelegate, Func<bool> ShouldExecute)
        {
            _IsDelegateSubscribedTo = ShouldExecute;

            _Exceptions = new ConcurrentBag<Exception>();
            _ProgressLock = new object();

            _ProgressUpdatedDelegate = ProgressUpdatedDelegate;
        }

        public ConcurrentBag<Exception> Exceptions => _Exceptions;

        public void PushProgressCompleteUpdate()
        {
            if (_IsDelegateSubscribedTo())
            {
                if (_Exceptions.IsEmpty)
                {
                    _ProgressUpdatedDelegate(1f, EventType.Success, null);
                }
                else
                {
                    _ProgressUpdatedDelegate(1f, EventType.Error, new AggregateException(_Exceptions.ToArray()));
                    // A fresh bag keeps these exceptions from being reported again at the next
                    // completion.
                    _Exceptions = new ConcurrentBag<Exception>();
                }
            }
        }
        /// <summary>
        /// Progression is a delta, not an absolute value: two calls with 0.25 report 0.25 and then
        /// 0.5. The exception is wrapped on its own for this report only and is not added to
        /// Exceptions.
        /// </summary>
        public void UpdateProgress(float Progression, Exception Exception = null)
        {
            if (_IsDelegateSubscribedTo())
            {
                lock (_ProgressLock) { _Progress += Progression; }

                if (Exception == null)
                    _ProgressUpdatedDelegate(_Progress, EventType.Success, null);
                else
                    _ProgressUpdatedDelegate(_Progress, EventType.Error, new AggregateException(new Exception[] { Exception }));
            }
        }
    }
}
