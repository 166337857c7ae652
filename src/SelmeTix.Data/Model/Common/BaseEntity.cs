/*
 * Base for entity classes, giving each a settable Guid identifier named Id.
 */
using System;

namespace SelmeTix.Data.Model.Common
{
  public abstract class BaseEntity : IEntity
  {
    public Guid Id { get; set; }
  }
}
