using ralmelio;

using ralmelio.data;

using ralmelio.entities;

using System;

// Namespace da aplicação.
namespace ralmelio.biz
{    
	// Classe genérica do objeto de negócio da entidade Base.
    public class Base : IDisposable
    {
        /// <summary>
        /// Objeto com as credencias de autenticação para execução dos métodos nos dados de Base.
        /// </summary>
        public virtual Guid Credentials { get; set; } = new Guid("00000000-0000-0000-0000-000000000000");

        /// <summary>
        /// Nada a liberar: os controladores usam os objetos de negócio em blocos using.
        /// </summary>
        public void Dispose() { }
	}	
			
}
