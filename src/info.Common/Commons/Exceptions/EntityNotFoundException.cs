/*
 * Business exception for a missing row; for example, typeof(Factura) and 999 give "No existe
 * Factura con ID 999."
 */
using System;
using IPoint.Commons.Properties;
using IPoint.Commons.Utils;

namespace IPoint.Commons.Exceptions
{
    public class EntityNotFoundException : BusinessException
    {
        public EntityNotFoundException(Type entityType, long id)
            : base(StringUtils.FormatString(Messages.EntityNotFound, entityType.Name, id))
        {
        }
    }
}
