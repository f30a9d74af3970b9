namespace SELREFEN.Win7.Services.Download
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Serialization;


    /// <summary>
    /// Keeps a queue of downloads with at most MaxActiveDownloads transfers in flight; the queue is saved to
    /// isolated storage on Stop and after each finished transfer, so pending items survive a
    /// restart.
    /// </summary>
    public class DownloadService : AbstractDataProvider, IAppService
    {
        private const string QFile = "DownloadInfo.json";

        private const int MaxActiveDownloads = 4;

        private Queue<DownloadInfo> fileQueue;

        /// <summary>
        /// Count of transfers in flight; raised under the queue's lock as an item is taken and
        /// lowered once in every outcome, including a throwing start.
        /// </summary>
        private int activeDownloads;

        #region IAppService

        public void Start()
        {
            // Retrieve queue from disk
            fileQueue = new Queue<DownloadInfo>();
            // Restored items lose their Status callback (it is not serialized), so they run
            // without reporting progress.
            List<DownloadInfo> savedQueue = IsolatedStorageHelper.GetFromStorage<List<DownloadInfo>>(DownloadService.QFile);

            foreach (DownloadInfo info in savedQueue)
            {
                this.fileQueue.Enqueue(info);
            }
            this.StartDownloads();
        }

        public void Stop()
        {
            this.PersistQueueToDisk();
        }

        #endregion

        /// <summary>
        /// Counts results for this batch only and calls completed once, when every file has been
        /// processed: FileCompleted if all succeeded, Error if any failed. With three files and one
        /// error, completed gets Error after the third result.
        /// </summary>
        public async Task DownloadFile(string batchId, BatchFileCollection batchFiles, Action<DownloadStatus> completed)
        {
            int processedCount = 0;
            int downloadedCount = 0;
            int totalRequestCount = batchFiles.Count;

            // Both DownloadFile overloads feed the same callback, so results from other batches
            // are filtered out by BatchId.
            // Results come on pool threads: each counts atomically, and only the one whose count
            // reaches the total calls completed.
            Action<DownloadStatus> onCompleted = o =>
                {
                    int processed = 0;
                    if (o.State == DownloadState.FileCompleted && o.Info.BatchId == batchId)
                    {
                        Interlocked.Increment(ref downloadedCount);
                        processed = Interlocked.Increment(ref processedCount);
                    }

                    if (o.State == DownloadState.Error && o.Info.BatchId == batchId)
                    {
                        processed = Interlocked.Increment(ref processedCount);
                    }

                    // An empty batch never reaches this check with processedCount equal to zero,
                    // because no callback fires, so completed is never called.
                    if (totalRequestCount == processed)
                    {
                        if (totalRequestCount == downloadedCount)
                        {
                            completed(new DownloadStatus() { State = DownloadState.FileCompleted });
                        }
                        else
                        {
                            completed(new DownloadStatus() { State = DownloadState.Error });
                        }
                    }
                };

            foreach (var batchFile in batchFiles)
            {
                // Not awaited, so every file is queued before any result comes back.
                this.DownloadFile(batchId, batchFile.SourceUrl, batchFile.TargetPath, onCompleted);
            }
        }

        public async Task DownloadFile(string batchId, string source, string destination, Action<DownloadStatus> status)
        {
            DownloadInfo downloadInfo = new DownloadInfo(status);
            downloadInfo.SourcePath = source;
            downloadInfo.DestinationPath = destination;
            downloadInfo.BatchId = batchId;

            lock (this.fileQueue)
            {
                this.fileQueue.Enqueue(downloadInfo);
            }
            await this.StartDownloads().ConfigureAwait(false);
        }

        /// <summary>
        /// Starts one queued item and then calls itself again, so slots keep filling until the
        /// queue is empty or MaxActiveDownloads transfers are running.
        /// </summary>
        private async Task StartDownloads()
        {
            // Callers and finished transfers on pool threads come here at once, so the check, the
            // dequeue and the slot taken are one step under the queue's lock.
            DownloadInfo dnl;
            lock (this.fileQueue)
            {
                // Guard that limits concurrency; the recursive calls below depend on it to stop.
                if (this.fileQueue.Count == 0 || this.activeDownloads >= MaxActiveDownloads)
                {
                    return;
                }

                // Starting download:
                dnl = this.fileQueue.Dequeue();
                this.activeDownloads++;
            }
            if (dnl.Status != null)
            {
                dnl.Status(new DownloadStatus { Info = dnl, State = DownloadState.Started });
            }
            try
            {
                await
                    DownloadFile(new Uri(dnl.SourcePath), dnl.DestinationPath).ContinueWith(
                        completed =>
                            {
                                // Reading Result rethrows if the transfer task faulted, so then
                                // neither branch runs and the slot is not released here.
                                if (!completed.Result)
                                {
                                    Interlocked.Decrement(ref this.activeDownloads);

                                    if (dnl.Status != null)
                                    {
                                        dnl.Status(
                                            new DownloadStatus { Info = dnl, State = DownloadState.Error });
                                    }
                                }
                                else
                                {
                                    Interlocked.Decrement(ref this.activeDownloads);

                                    if (dnl.Status != null)
                                    {
                                        dnl.Status(
                                            new DownloadStatus
                                                {
                                                    Info = dnl,
                                                    State = DownloadState.FileCompleted
                                                });
                                    }
                                }

                                // Chains the next queued item when this one finishes; the guard in
                                // StartDownloads decides whether it actually starts.
                                if (this.activeDownloads <= MaxActiveDownloads)
                                {
                                    this.StartDownloads();
                                }

                                lock (this.fileQueue)
                                {
                                    // Saves only what is still waiting; in-flight items were
                                    // already dequeued and are not written.
                                    this.PersistQueueToDisk();
                                }
                            });

                // Runs only after the awaited transfer and its continuation have finished.
                if (this.activeDownloads <= MaxActiveDownloads)
                {
                    this.StartDownloads();
                }
            }
            catch
            {
                // Releases the slot taken above when starting or awaiting the transfer throws, and
                // goes on with the queue as a finished transfer does.
                Interlocked.Decrement(ref this.activeDownloads);
                if (dnl.Status != null)
                {
                    dnl.Status(new DownloadStatus { Info = dnl, State = DownloadState.Error });
                }
                this.StartDownloads();
            }
        }

        private void PersistQueueToDisk()
        {
            if (fileQueue == null)
            {
                return;
            }

            lock (this.fileQueue)
            {
                List<DownloadInfo> waitingQueue = this.fileQueue.ToList();
                IsolatedStorageHelper.SaveToStorage(DownloadService.QFile, waitingQueue);
            }
        }

        public enum DownloadState
        {
            Error,
            Started,
            FileCompleted,
        }

        public class DownloadInfo
        {
            public DownloadInfo()
            {
            }

            public DownloadInfo(Action<DownloadStatus> status)
            {
                this.Status = status;
            }

            public string BatchId { get; set; }

            public string SourcePath { get; set; }

            public string DestinationPath { get; set; }

            /// <summary>
            /// Callbacks cannot be serialized, so they are left out of the saved queue.
            /// </summary>
            [XmlIgnore]
            public Action<DownloadStatus> Status { get; private set; }
        }

        public class DownloadStatus
        {
            public DownloadInfo Info { get; set; }

            public DownloadState State { get; set; }
        }

        public class BatchFileCollection : Collection<BatchFile>
        {
        }

        public class BatchFile
        {
            public string SourceUrl { get; set; }
            public string TargetPath { get; set; }
        }
    }
}
