namespace XdPing
{
    /// <summary>
    /// The computer's domain role, numbered as Win32_ComputerSystem.DomainRole reports it.
    /// </summary>
    enum Role
    {
        STANDALONE_WORKSTATION = 0,
        MEMBER_WORKSTATION = 1,
        STANDALONE_SERVER = 2,
        MEMBER_SERVER = 3,
        BACKUP_DOMAIN_CONTROLLER = 4,
        PRIMARY_DOMAIN_CONTROLLER = 5
    }
}
