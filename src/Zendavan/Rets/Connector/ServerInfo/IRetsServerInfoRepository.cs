/*
 * Contract for saving and loading server entry strings, plus the coder paired with them.
 */
using System;
using System.Collections.Generic;

namespace Zendavan.Rets.Connector.ServerInfo
{
    public interface IRetsServerInfoRepository
    {
        void Save(IEnumerable<String> data);
        IEnumerable<String> Load();
        IDEScoder Coder { get; }
    }
}
