// mainbusinessa, mainbusinessb 共用: App 交给这些页面的内容
function closeOpenShare(value) { cuiShow('closeOpenShare', value); }
function showBusinessLikeMsg(value) { cuiShow('showBusinessLikeMsg', value); }
function showHiddenBigImg(value) { cuiShow('showHiddenBigImg', value); }
function showMainBusinessMsg(value) { cuiShow('showMainBusinessMsg', value); }
