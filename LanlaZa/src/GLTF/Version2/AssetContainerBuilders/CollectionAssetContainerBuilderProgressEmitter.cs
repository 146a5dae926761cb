/*
 * Merges the progress of several child emitters into one value on a callback, for a builder that
 * works through a collection. Each child event arrives at OnNodeBuilderProgressUpdated. That
 * method keeps the highest progress seen per sender, averages across senders, scales the result
 * below 1 and drops values already reported. Child exceptions are collected so that
 * PushProgressCompleteUpdate can report 1 as Success, or as Error carrying all of them. It then
 * resets the per-run state for the next collection.
 */
using RensazaCommon.Events.Enums;
using RensazaCommon.Events.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LanlaZa.GLTF.Version2.AssetContainerBuilders
{
    internal sealed class CollectionAssetContainerBuilderProgressEmitter
    {
        private readonly object                                   _ProgressValuesLock;
        private readonly Func<bool>                               _IsDelegateSubscribedTo;
        private          float                                    _Progress;
        /// <summary>
        /// Scales the average so that merged child progress tops out here (0.99 by default),
        /// leaving the completion call as the only report of 1.
        /// </summary>
        private readonly float                                    _MaxProgress;

        private readonly Action<float, EventType, AggregateException>        _ProgressUpdatedDelegate;

        /// <summary>
        /// Holds the rounded values already reported in this run and is used to drop duplicates.
        /// </summary>
        private readonly HashSet<float>                                          _ProgressValues;
        /// <summary>
        /// Holds the furthest event seen from each child emitter, keyed by the sender.
        /// </summary>
        private readonly ConcurrentDictionary<IProgressEmitter<AggregateException>, IProgressEventArgs<AggregateException>> _ProgressMap;

        private          ConcurrentBag<Exception>                         _Exceptions;

        public CollectionAssetContainerBuilderProgressEmitter(Action<float, EventType, AggregateException> ProgressUpdatedDelegate, Func<bool> ShouldExecute, float MaxProgress = .99f)
        {
            _IsDelegateSubscribedTo = ShouldExecute;
            _MaxProgress = MaxProgress;

            _ProgressValuesLock = new object();
            _ProgressValues                 = new();
            _ProgressMap                    = new ConcurrentDictionary<IProgressEmitter<AggregateException>, IProgressEventArgs<AggregateException>>();
            _Exceptions                     = new ConcurrentBag<Exception>();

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
                    _Exceptions = new ConcurrentBag<Exception>();
                }

                // Clearing the map, the reported values and the running total lets the same
                // instance be reused for another collection.
                _ProgressMap.Clear();
                _ProgressValues.Clear();
                _Progress = 0;
            }
        }
        /// <summary>
        /// Adds a delta to its own running total and reports that total directly, apart from the
        /// averaged child progress.
        /// </summary>
        public void UpdateProgress(float Progression, Exception Exception = null)
        {
            if (_IsDelegateSubscribedTo())
            {
                _Progress += Progression;

                if (Exception == null)
                    _ProgressUpdatedDelegate(_Progress, EventType.Success, null);
                else
                    _ProgressUpdatedDelegate(_Progress, EventType.Error, new AggregateException(new Exception[] { Exception }));
            }
        }
        public void OnNodeBuilderProgressUpdated(object sender, IProgressEventArgs<AggregateException> ev)
        {
            // Events at zero progress are ignored, so a child enters the average only once it
            // reports something above 0.
            if (ev.Progress > 0f && _IsDelegateSubscribedTo())
            {
                // Whichever of the new and the stored event has the higher progress is kept, so an
                // out-of-order event cannot move a child backwards. The sender must implement
                // IProgressEmitter<AggregateException>, or the cast throws InvalidCastException.
                _ProgressMap.AddOrUpdate((IProgressEmitter<AggregateException>)sender,  ev, (_, PreviousEv) => (ev.Progress > PreviousEv.Progress) ? ev : PreviousEv);

                float resultProgress = 0f;

                foreach (var kVP in _ProgressMap)
                {
                    resultProgress += kVP.Value.Progress;
                }

                // For example, two children at 0.5 and 1.0 with the default ceiling give 1.5 ×
                // 0.99 / 2 = 0.7425. Rounding to four places limits how many distinct values can
                // be reported.
                resultProgress = (float)Math.Round(resultProgress * _MaxProgress / _ProgressMap.Count, 4);

                if (ev.Exception == null)
                {
                    lock (_ProgressValuesLock)
                    {
                        // Add returns false for a value already present, so each rounded value is
                        // reported at most once per run. The lock is needed because HashSet is not
                        // thread-safe.
                        if (_ProgressValues.Add(resultProgress))
                        {
                            _ProgressUpdatedDelegate(resultProgress, EventType.Success, null);
                        }
                    }
                }
                else
                {
                    // Error events skip the duplicate check, so each one is reported. Its
                    // exception is kept for the completion report.
                    _Exceptions.Add(ev.Exception);
                    _ProgressUpdatedDelegate(resultProgress, EventType.Error, ev.Exception);
                }
            }
        }
    }
}
