// Stands in for the scripting runtime's code storage serializers: a code's own way to write itself into its storage and to read a stored state back.
using Rhino.Runtime.Code.Projects;

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>What a code was read into from a stored state.</summary>
  public abstract class CodeState
  {
    public ICode Code { get; }

    protected CodeState(ICode code) { Code = code; }
  }

  public interface ICodeStorageSerializer
  {
    StorageData Write(Code code, StorageState currentState, StorableSerializerContext context);
    void Read(Code code, StorageState currentState);
  }

  public abstract class CodeStorageSerializer<TCode, TState> : ICodeStorageSerializer where TCode : Code where TState : CodeState
  {
    public abstract StorageData Write(TCode code, StorageState currentState, StorableSerializerContext context);
    public abstract TState Read(StorageState currentState, ICode code);
    public abstract void Read(TCode code, StorageState currentState);

    StorageData ICodeStorageSerializer.Write(Code code, StorageState currentState, StorableSerializerContext context) => Write((TCode)code, currentState, context);
    void ICodeStorageSerializer.Read(Code code, StorageState currentState) => Read((TCode)code, currentState);
  }
}
