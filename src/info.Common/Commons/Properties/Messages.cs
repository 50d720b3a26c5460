/*
 * Format templates that fill placeholders by index; for Recibos_ImporteMayorAlPendiente, pass the
 * document, then the amount to pay, then the pending amount.
 */
namespace IPoint.Commons.Properties
{
    public static class Messages
    {
        public const string Recibos_ImporteMayorAlPendiente = "El importe {1} a pagar del documento {0} es mayor al pendiente {2}.";
        public const string EntityNotFound = "No existe {0} con ID {1}.";
    }
}
