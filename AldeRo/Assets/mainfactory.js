// mainfactorya, mainfactoryb 共用: App 交给这些页面的内容
function showAgentMsg(value) { cuiShow('showAgentMsg', value); }
function showMainFactoryAMsg(value) { cuiShow('showMainFactoryAMsg', value); }
