// Namespaces the first commit's files import (using) although none of the types they use lives there;
// declared empty so those using directives resolve.
namespace Solmedex.Interfaces { }
namespace Solmedex.Models { }
namespace Solmedex.Registers { }
namespace Solmedex.Model.Class { }
namespace Solmedex.Model.Entities { }
namespace Solmedex.Model.Files { }
namespace Solmedex.Model.Models { }
namespace Solmedex.Model.PostModel { }
namespace Solmedex.Services.User { }
