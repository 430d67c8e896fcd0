namespace ZendaRix.Object
{
    public interface IPermission
    {
        /** true si la permission est accordée, sinon elle est demandée */
        bool CheckPermission(string permission);
    }
}
