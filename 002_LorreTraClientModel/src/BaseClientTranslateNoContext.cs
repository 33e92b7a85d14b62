using System;

namespace LorreTra.ClientModel
{
   /// <summary>
   /// Translate type without a context
   /// </summary>
   public class BaseClientTranslateNoContext : IClientTranslate
   {
      /// <summary>
      /// Set once in the constructor, so a subclass fixes the translate kind for its whole
      /// lifetime.
      /// </summary>
      public ClientTranslateType Type { get; }

      /// <summary>
      /// These translates carry no action context, so callers must accept a null context here.
      /// </summary>
      public IClientActionContext Context => null;

      public BaseClientTranslateNoContext( ClientTranslateType type )
      {
         Type = type;
      }

      public override string ToString()
      {
         return $"Translate {Type}";
      }
   }

   /// <summary>
   /// No context translate for "Permission" value
   /// </summary>
   public class ClientTranslatePermission : BaseClientTranslateNoContext
   {
      public ClientTranslatePermission() : base( ClientTranslateType.Permission )
      {

      }
   }

   /// <summary>
   /// No context translate for "Sync" value
   /// </summary>
   public class ClientTranslateSync : BaseClientTranslateNoContext
   {
      public ClientTranslateSync() : base( ClientTranslateType.Sync )
      {

      }
   }

}
