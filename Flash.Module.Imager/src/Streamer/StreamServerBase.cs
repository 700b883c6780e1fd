/*
 * Holds a bounded first-in, first-out queue of frames for subclasses that run the stream server.
 * Every queue access takes one lock, so producers and readers can run on different threads. Once
 * the queue is over capacity, the oldest frame is removed and disposed. Dispose calls Stop first
 * and then drains and disposes any frames left.
 */
using System.Collections.Generic;
using System.Linq;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Module.Imager.Streamer
{
    public abstract class StreamServerBase : IDisposable
    {
        private readonly object _imageSourceSyncRoot = new object();

        private readonly Queue<IFrame> _imagesSource = new Queue<IFrame>();

        protected int _maxQueueFrameCount;

        public StreamServerBase( int maxQueueFrameCount = 5)
        {
            _maxQueueFrameCount = maxQueueFrameCount;
        }

        protected bool IsRunning { get; set; }

        public abstract void Start(int port);

        public abstract void Stop();

        protected int Count()
        {
            lock( _imageSourceSyncRoot )
            {
                return _imagesSource.Count();
            }
        }

        protected IFrame Dequeue()
        {
            lock( _imageSourceSyncRoot )
            {
                // Returns null on an empty queue, and a using block on null does nothing.
                return _imagesSource.Count > 0 ? _imagesSource.Dequeue() : null;
            }
        }

        protected void Enqueue( IFrame bitmap )
        {
            lock( _imageSourceSyncRoot )
            {
                _imagesSource.Enqueue( bitmap );

                // With the default capacity of 5, a sixth frame raises the count to 6, so one
                // frame is dropped. The nested lock in Dequeue re-enters safely on the same
                // thread.
                if( _imagesSource.Count() > _maxQueueFrameCount )
                    using( Dequeue() )
                        ;
            }
        }

        public void Dispose()
        {
            Stop();

            lock( _imageSourceSyncRoot )
            {
                while( _imagesSource.Count > 0 )
                    using( Dequeue() )
                        ;
            }
        }
    }
}
