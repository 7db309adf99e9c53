/*
 * Stores a worker id, a datacenter id and a sequence number, given to the constructor, in
 * read-only fields.
 */
namespace ManagedCommon
{
    /// <summary>
    /// Id工作器
    /// </summary>
    public class IdWorker
    {
        private readonly int workerId;
        private readonly int datacenterId;
        private readonly int sequence;

        public IdWorker(int workerId, int datacenterId, int sequence)
        {
            this.workerId = workerId;
            this.datacenterId = datacenterId;
            this.sequence = sequence;
        }
    }
}
