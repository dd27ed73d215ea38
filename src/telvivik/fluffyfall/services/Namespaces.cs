// Namespaces named by using directives of the services (ChallengeConfig, ChallengeService) that hold no
// type in this version of the game; declared empty so those directives resolve.
namespace telvivik.fluffyfall.gameplay { }
namespace telvivik.fluffyfall.games { }
namespace telvivik.fluffyfall.hud { }
namespace quarefen.analytics { }
