/*
 * Buffers log events in memory and writes them to the database in batches. Emit appends to
 * _events. When the batch size is reached, or when the timer fires every writeInterval
 * milliseconds, Enqueue moves the buffer as one list onto _queue. A background loop polls every
 * 100 ms and writes one queued batch per pass, reusing one insert command per batch. _lock guards
 * both _events and _queue. Dispose stops the loop, then flushes both the queue and the buffer.
 */
using Microsoft.Data.Sqlite;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ralsatra.CI.Serilog.Sinks.SQLCipher
{
    internal class SQLCipherSink : ILogEventSink, IDisposable
    {
        private readonly object _lock;
        private readonly int _batchSize;
        private readonly int _writeInterval;
        private readonly List<LogEvent> _events;
        private readonly Queue<IList<LogEvent>> _queue;
        private CancellationTokenSource? _cancellationTokenSource;
        private Database? _database;
        private Timer? _timer;
        private bool _disposed;

        public SQLCipherSink(string connectionString,
            string tableName,
            int batchSize,
            int writeInterval,
            string? additionalColumn)
        {
            _database = new Database(connectionString, tableName, additionalColumn);
            _batchSize = batchSize;
            _writeInterval = writeInterval;
            _lock = new object();
            _queue = new Queue<IList<LogEvent>>();
            _events = new List<LogEvent>();
            _cancellationTokenSource = new CancellationTokenSource();
            // The timer fires even when nothing was logged, enqueuing empty lists that
            // BatchWriteToDatabase skips.
            _timer = new Timer((_) => Enqueue(), null, _writeInterval, _writeInterval);
            // Started without awaiting; the loop runs until the token is cancelled.
            Task.Run(ExecuteTask);
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_lock)
            {
                _events.Add(logEvent);
                // With batchSize 500, events 1 to 499 only buffer; the 500th triggers Enqueue,
                // which runs outside this lock and then takes it again.
                if (_events.Count < _batchSize)
                    return;
            }
            Enqueue();
            // Restarting the timer pushes the next timed flush a full interval past this
            // size-triggered one.
            _timer!.Change(_writeInterval, _writeInterval);
        }

        private void Enqueue()
        {
            lock (_lock)
            {
                // ToList copies the buffer, so the Clear below does not empty the queued batch.
                _queue.Enqueue(_events.ToList());
                _events.Clear();
            }
        }

        private bool TryDequeue(out IList<LogEvent> events)
        {
            lock (_lock)
            {
                return _queue.TryDequeue(out events);
            }
        }

        private async Task ExecuteTask()
        {
            while (!_cancellationTokenSource!.IsCancellationRequested)
            {
                // While the connection check fails, batches stay queued for a later pass.
                if (_database!.VerifyDatabaseConnection() && TryDequeue(out var events))
                {
                    await BatchWriteToDatabase(events);
                }
                await Task.Delay(100);
            }
        }

        private async Task BatchWriteToDatabase(IList<LogEvent> events)
        {
            if (events.Count == 0)
                return;

            await using var command = _database!.CreateSqlInsertCommand();
            for (int i = 0; i < events.Count; i++)
            {
                // If cancellation arrives after 3 of 10 events, events 3 to 9 go back on the queue
                // so Dispose can still write them.
                if (_cancellationTokenSource!.IsCancellationRequested)
                {
                    lock (_lock)
                    {
                        _queue.Enqueue(events.Skip(i).ToList());
                    }
                    break;
                }
                await _database.WriteAsync(events[i], command);
            }
        }

        protected virtual void Dispose(bool disposing, bool closeConnection)
        {
            if (!_disposed && disposing)
            {
                _cancellationTokenSource!.Cancel();
                // Gives the loop 500 ms to notice cancellation. The fresh token keeps the flush
                // below from stopping at the cancellation check.
                Task.Delay(500).Wait();
                _cancellationTokenSource = new CancellationTokenSource();
                lock (_lock)
                {
                    var connected = _database!.VerifyDatabaseConnection();
                    if (connected)
                    {
                        var count = _queue!.Count;
                        for (var i = 0; i < count; i++)
                        {
                            BatchWriteToDatabase(_queue.Dequeue()).Wait();
                        }
                        // Events still in the buffer that were never enqueued are written last.
                        BatchWriteToDatabase(_events.ToList()).Wait();
                    }
                    // DisposeWithoutClosingConnection passes false here, leaving the database
                    // open.
                    if (closeConnection && connected)
                    {
                        _database.Dispose();
                    }
                }
                _timer!.Dispose();
            }
            // These references are cleared even when no flush ran.
            _database = null;
            _timer = null;
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true, true);
            GC.SuppressFinalize(this);
        }

        internal void DisposeWithoutClosingConnection()
        {
            Dispose(true, false);
            // This second call sees _disposed already set and only suppresses finalization.
            Dispose();
        }
    }
}
