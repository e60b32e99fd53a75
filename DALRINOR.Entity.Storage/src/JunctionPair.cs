namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// One junction table row: the host key and the foreign key it links.
    /// </summary>
    internal struct JunctionPair<THostID, TForeignID>
    {
        public JunctionPair(THostID hostID, TForeignID foreignID)
        {
            HostID = hostID;
            ForeignID = foreignID;
        }

        public THostID HostID { get; }

        public TForeignID ForeignID { get; }
    }
}
