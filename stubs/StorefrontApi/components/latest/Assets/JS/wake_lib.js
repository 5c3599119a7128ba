console.log("wake lib");
