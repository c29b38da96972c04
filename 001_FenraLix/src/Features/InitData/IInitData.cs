/*
 * Contract for any item that carries a settable Guid Id.
 */
using System;

namespace FenraLix.Features.InitData
{
    public interface IInitData
    {
        Guid Id { get; set; }
    }
}
